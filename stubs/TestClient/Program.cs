// Stand-in for the external machine-test client: it writes the arguments it got and ends.
using System;

class Program
{
    static int Main(string[] args)
    {
        Console.WriteLine("TestClient " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")));
        return 0;
    }
}
