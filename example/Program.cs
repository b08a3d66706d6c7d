using System;
using System.Globalization;
using System.Reflection;
using SeldaNex;

namespace Example
{
    /// <summary>
    /// Plays the host's part: creates the services object and calls it, one call a line of
    /// standard input: the name of an IDotNetServices method, then its arguments, separated by tabs.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            IDotNetServices services = new SeldaNex.SeldaNex();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Split('\t');
                MethodInfo method = typeof(IDotNetServices).GetMethod(parts[0]);
                if (method == null)
                {
                    Console.WriteLine("No such call: " + parts[0]);
                    continue;
                }
                ParameterInfo[] parameters = method.GetParameters();
                object[] arguments = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    string argument = i + 1 < parts.Length ? parts[i + 1] : "";
                    arguments[i] = Convert.ChangeType(argument, parameters[i].ParameterType, CultureInfo.InvariantCulture);
                }
                Console.WriteLine(method.Invoke(services, arguments));
            }
        }
    }
}
