// Stand-in for ClickOnce's ApplicationDeployment (Mono has no ClickOnce): nothing is network-deployed here.
using System;

namespace System.Deployment.Application
{
    public class ApplicationDeployment
    {
        public static bool IsNetworkDeployed
        {
            get { return false; }
        }

        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidOperationException("Application identity is not set."); }
        }

        public Uri ActivationUri
        {
            get { return null; }
        }
    }
}
