using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace SeldaNex
{
    /// <summary>
    /// AssemblyReferencesInfo is a part of the AssemblyInfo Method.
    /// The calculation of all referenced assemblies is too complex to be held in AssemblyInfo.CS.
    /// therefor it is isolate in this class
    /// </summary>
    static class AssemblyReferencesInfo
    {
        internal delegate bool checkAssembly(string assemblyName);

        /// <summary>
        /// Walks the reference graph depth first and returns true as soon as the callback accepts
        /// any assembly name, including the root itself; returns false only after every reachable
        /// reference has been offered once.
        /// </summary>
        internal static bool checkAllReferenceAssemblies(Assembly assembly, checkAssembly checkAssembly)
        {
            ArrayList assemblyGraph = new ArrayList();
            ArrayList assemblyList = new ArrayList();
            Stack AssembliesStack = new Stack();
            int level = 0;
            Info info = new Info(assembly.ToString(), level);
            if (checkAssembly(assembly.ToString()))
                return true;
            assemblyGraph.Add(assembly.ToString());
            assemblyList.Add(info);
            AssemblyName[] assemblyNames = assembly.GetReferencedAssemblies();
            level++;
            // Pushing in reverse order makes the first listed reference pop first, so the walk
            // follows the declared reference order.
            for (int i = assemblyNames.Length - 1;i >= 0; i--)
            {
                if (checkAssembly(assemblyNames[i].ToString()))
                    return true;
                // Each name enters the graph before it is pushed, so it is checked and pushed at
                // most once.
                assemblyGraph.Add(assemblyNames[i].ToString());
                info = new Info(assemblyNames[i].ToString(), level);
                AssembliesStack.Push(info);
            }
            while (AssembliesStack.Count > 0)
            {
                info = (Info)AssembliesStack.Pop();
                assemblyList.Add(info);
                // The level rises on every pop rather than per depth, so it records visit order
                // more than true tree depth.
                level++;
                Assembly item = null;
                try
                {
                    item = Assembly.Load(info.name);
                }
                catch { continue; }
                assemblyNames = item.GetReferencedAssemblies();
                for (int i = assemblyNames.Length - 1; i >= 0; i--)
                {
                    // The root's name is in the graph too, so a reference back to the root is not
                    // checked or pushed again.
                    if (!assemblyGraph.Contains(assemblyNames[i].ToString()))
                    {
                        if (checkAssembly(assemblyNames[i].ToString()))
                            return true;
                        assemblyGraph.Add(assemblyNames[i].ToString());
                        AssembliesStack.Push(new Info(assemblyNames[i].ToString(), level));
                    }
                }
            }
            return false;
        }

    }
}
