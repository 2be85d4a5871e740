// Stand-in for ClickOnce's ApplicationDeployment (Mono has no ClickOnce). The launcher hands the program
// the address it was launched from: a start with ACTIVATION_URI set is a network-deployed web launch from
// that address; without it, nothing is network-deployed.
using System;

namespace System.Deployment.Application
{
    public class ApplicationDeployment
    {
        public static bool IsNetworkDeployed
        {
            get { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ACTIVATION_URI")); }
        }

        public static ApplicationDeployment CurrentDeployment
        {
            get
            {
                if (!IsNetworkDeployed) throw new InvalidOperationException("Application identity is not set.");
                return new ApplicationDeployment();
            }
        }

        public Uri ActivationUri
        {
            get { return new Uri(Environment.GetEnvironmentVariable("ACTIVATION_URI")); }
        }
    }
}
