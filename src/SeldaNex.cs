using System;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;
using System.GACManagedAccess;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Security.Policy;




namespace SeldaNex
{
  /// <summary>
  /// The .NET Services provider object
  /// </summary>
  public class SeldaNex : IDotNetServices
  {		
    /// <summary>
    /// A list of all the loaded assemblies indexed by assembly name
    /// </summary>
    private Dictionary<string, AssemblyProperty> assemblies = new Dictionary<string, AssemblyProperty>();

    /// <summary>
    /// A list of all assemblies path indexed by assembly name
    /// </summary>
    private Dictionary<string, string> assemblyPaths = new Dictionary<string, string>();
    /// <summary>
    /// A tree of all the types in the loaded assemblies
    /// </summary>
    private TypesTree typesTree = new TypesTree();

    /// <summary>
    /// Weather we support CSharpCodeProvider with setting <CompilerVersion, "v3.5"> to add linq support
    /// </summary>
    private bool isAdvancedProvider = typeof(Microsoft.CSharp.CSharpCodeProvider).GetConstructors().Length > 1;

    /// <summary>
    /// The .NET Services provider object constructor
    /// </summary>
    public SeldaNex()
    {
      try
      {
        //Applicatin.SetCompatibleTextRenderingDefault is refferenced so we can use it in Inspiration verification (FastControl.SelectionFont)
        Application.SetCompatibleTextRenderingDefault(false);
      }
      catch (Exception) { }
      try
      {
        //Load mscorlib being the only essential assembly
        Assembly mscorlib = Assembly.Load(MSCORLIB, null);
        // mscorlib goes into both dictionaries. The compile code skips it by name when building
        // references and paths.
        addAssembly(mscorlib);
        assemblyPaths.Add(mscorlib.GetName().Name, mscorlib.Location);
        // The resolve handler is attached only after mscorlib has loaded without error.
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

      }
      catch (Exception ex)
      {
        Log.LogError("mscorlib load failed: " + ex.Message);
      }
    }
    /// <summary>
    /// Resolve based on the assemblies loaded in SeldaNex and not the ones in the Path
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      // Uses only the simple name, the text before the first comma, or the whole name when it has
      // no comma.
      string name = args.Name.Split(',')[0];
      AssemblyProperty assemblyProperty;
      // Load assembly that doesn't exist
      if (assemblies.TryGetValue(name, out assemblyProperty))
      {
        return assemblyProperty.Assembly; //return already loaded assembly
      }
      return null;
    }

    /// <summary>
    /// Get the assemblies list
    /// MUST be called by the client the assmebly es first refrence
    /// </summary>
    /// <returns>An assembly list XML</returns>
    public string AssembliesList()
    {
      Log.EnterMethod("AssembliesList");
      Reply reply = new Reply();
      try
      {
        reply.data = GetAssemblies();
      }
      catch (Exception e)
      {
        SetError(e, reply);
      }
      string result = XMLUtils.SerializeReply(reply, typeof(List<AssemblyDetails>), "AssembliesList");
      Log.LeaveMethod(result);
      return result;
    }

    /// <summary>
    /// Load an assembly
    /// </summary>
    /// <param name="path">The full path of the assembly</param>
    /// <param name="sync">When true - there is no need to pull for AssemblyProperties as it would be determent if LoadAssembly sync/async</param>
    /// <returns>XML containing the assembly name and if it is Grahical Interface assembly</returns>
    public string LoadAssembly(string path, bool sync)
    {
      Log.EnterMethod("LoadAssembly", path, sync);
      Reply reply = new Reply();
      try
      {
        reply = LoadAssembly(path);
      }
      catch (Exception e)
      {
        SetError(e, reply);
      }
      string result = XMLUtils.SerializeReply(reply, typeof(AssemblyBasicProperties), "AssemblyName");
      Log.LeaveMethod(result);
      return result;
    }

    public bool IsValidAssembly(string path)
    {
      // Only the header is read and the file is not loaded. Any failure means the file is not
      // valid.
      AssemblyName assemblyName = null;
      try
      {
          assemblyName = AssemblyName.GetAssemblyName(path);
      }
      catch { }
      return (assemblyName != null);
    }


    /// <summary>
    /// Unload a previously loaded assembly.an
    /// Note: .NET Reflection does not allow unloading of assemblies from the current appDomain.
    /// Therefore, we will remove all the references of the assembly in SeldaNex.
    /// We will perform reclamation via the dialog at other time.
    /// </summary>
    /// <param name="name">The name of the assembly</param>
    /// <returns>XML containing error if occoured</returns>
    public string UnLoadAssembly(string name)
    {
      Log.EnterMethod("UnLoadAssembly", name);
      Reply reply = new Reply();
      try
      {
        doUnloadAssembly(name);
      }
      catch (Exception e)
      {
        SetError(e, reply);
      }
      string result = XMLUtils.SerializeReply(reply, null, "");
      Log.LeaveMethod(result);
      return result;
    }
    /// <summary>
    /// Gets the list of names(ElementInfo) of the all the elemets under a type name
    /// </summary>
    /// <param name="typeName">Name of the type</param>
    /// <param name="filter">Flags of the ElementTypes</param>
    /// <param name="static">Weather to get static elements</param>
    /// <returns>List of elements XML</returns>
    public string GetTypesList(string typeName, int filter, bool isStatic, bool wait)
    {
      Log.EnterMethod("GetTypesList", typeName, filter, isStatic, wait);
      Reply reply = new Reply();
      try
      {
        reply.data = GetTypesList(typeName, filter, isStatic);
      }
      catch (Exception e)
      {
        SetError(e, reply);
      }
      string result = XMLUtils.SerializeReply(reply, typeof(List<ElementInfo>), "ElementInfoList");
      Log.LeaveMethod(result);
      return result;
    }
    /// <summary>
    /// Gets the details of the  assembly
    /// </summary>
    /// <param name="typeName">the full name of the assembly</param>
    /// <returns>Details of the assembly XML</returns>
    public string AssemblyProperties(string name)
    {
      Log.EnterMethod("AssemblyProperties", name);
      Reply reply = new Reply();
      try
      {
        reply.data = getAssemblyProperties(name);
      }
      catch (Exception e)
      {
        SetError(e, reply);
      }
      string result = XMLUtils.SerializeReply(reply, typeof(AssemblyProperties), "AssemblyProperties");
      Log.LeaveMethod(result);
      return result;
    }

    /// <summary>
    /// Get the details of element
    /// </summary>
    /// <param name="typeName">The full name of the type</param>
    /// <param name="name">NAme of the element</param>
    /// <param name="signature"></param>
    /// <returns></returns>
    public string GetTypeDescription(string typeName, string name, string signature)
    {
      Log.EnterMethod("GetTypeDescription", typeName, name, signature);
      Reply reply = new Reply();
      try
      {
        reply.data = GetDetailedInfo(typeName, name, signature);
      }
      catch (Exception e)
      {
        SetError(e, reply);
      }
      string result = XMLUtils.SerializeReply(reply, typeof(ElementDetailedInfo), "ElementDetailedInfo");
      Log.LeaveMethod(result);
      return result;
    }
    /// <summary>
    /// Gets the signature options of a .NET object member
    /// </summary>
    /// <param name="typeName">The full name of the type</param>
    /// <param name="name">Name of the element</param>
    /// <param name="elementType">The subject element type</param>
    /// <param name="isStatic">weather the element is static</param>
    /// <returns></returns>
    public string GetSignature(string typeName, string name, int elementType, bool isStatic, bool wait)
    {
      ElementTypes elementType2 = (ElementTypes)elementType;
      Log.EnterMethod("GetSignature", typeName, name, elementType2, isStatic);
      Reply reply = new Reply();
      try
      {
        reply.data = GetSignature(typeName, name, elementType2, isStatic);
      }
      catch (Exception e)
      {
        SetError(e, reply);
      }
      string result = XMLUtils.SerializeReply(reply, typeof(List<Signature>), "Signatures", Encoding.UTF8);
      Log.LeaveMethod(result);
      return result;
    }
    /// <summary>
    /// Gets collection of browsabel properites of type
    /// </summary>
    /// <param name="typeName">the full name of the type</param>
    /// <returns>XML describing the  browsable properties</returns>
    public string GetBrowsableProperties(string typeName)
    {
      Log.EnterMethod("GetBrowsableProperties", typeName);
      Reply reply = new Reply();
      try
      {
        reply.data = BrowsableProperties(typeName);
      }
      catch (Exception e)
      {
        SetError(e, reply);
      }
      string result = XMLUtils.SerializeReply(reply, typeof(BrowsableData), "BrowsableData", Encoding.UTF8);
      Log.LeaveMethod(result);
      return result;
    }
    /// <summary>
    /// Checks whether a value of the second type can be assigned to the first type
    /// </summary>
    /// <param name="typeName1xml">XML describing the target type</param>
    /// <param name="typeName2xml">XML describing the source type</param>
    /// <param name="isExplicit">Weather an explicit conversion is allowed</param>
    /// <returns>XML describing the assignability result</returns>
    public string IsAssignableFrom(string typeName1xml, string typeName2xml, bool isExplicit)
    {
      Log.EnterMethod("IsAssignableFrom", typeName1xml, typeName2xml);
      Reply reply = new Reply();
      try
      {
        reply.data = checkIfAssignableFrom(typeName1xml, typeName2xml, isExplicit);
      }
      catch (Exception e)
      {
        SetError(e, reply);
      }
      string result = XMLUtils.SerializeReply(reply, typeof(bool?), "IsAssignableFrom");
      Log.LeaveMethod(result);

      return result;
    }
    /// <summary>
    /// Compile Code
    /// </summary>
    /// <param name="code">Code</param>
    /// <param name="language">the input language</param>
    /// <param name="checkOnly">Weather to just check the code or also produce the compiled assembly</param>
    /// <returns>XML describing the compilation result</returns>
    public string CompileCode(string code, bool checkOnly, string language, bool mobile, string compactFrameworkPath)
    {
      Log.EnterMethod("ComplileCode", checkOnly);
      Reply reply = new Reply();
      try
      {
        reply.data = doCompileCode(code, checkOnly, language, mobile, compactFrameworkPath);
        // The cast assumes that doCompileCode always returns this type. A failed compile still
        // returns the data, with the warning and error lists, together with COMPILE_ERROR.
        if (!((CompiledAssembyProperties)reply.data).success)
        {
          reply.result = new Result(ResultCode.COMPILE_ERROR, "Compilation failed");
        }
      }
      catch (Exception ex)
      {
        SetError(ex, reply);
      }
      string result = XMLUtils.SerializeReply(reply, typeof(CompiledAssembyProperties), "CompiledCode", Encoding.UTF8);
      Log.LeaveMethod(result);
      return result;
    }

    public bool IsValidLanguageIndependentIdentifier(string str)
    {
      return CodeGenerator.IsValidLanguageIndependentIdentifier(str);
    }

    //------------------------************* For Debugging *************----------------------------

    public string getTreeXML()
    {

      return typesTree.getTypesTreeXML();
    }

    //------------------------------------- Private Functions -------------------------------- 

    /// <summary>
    /// Exception handling
    /// </summary>
    /// <param name="e">The Exceprion</param>
    /// <param name="reply">The reply object that holds the exception data</param>
    private static void SetError(Exception e, Reply reply)
    {
      // A DotNetException carries its own result code. Any other exception becomes EXCEPTION with
      // only its message, which assumes reply.result already exists.
      if (e is DotNetException)
      {
        Result result = ((DotNetException)e).Result;
        Log.LogError(result.code + " " + result.description);
        reply.result = result;
      }
      else
      {
        Log.LogError(e.Message);
        reply.result.code = ResultCode.EXCEPTION;
        reply.result.description = e.Message;
      }
    }
    /// <summary>
    /// Assebmlies list main implementaion
    /// </summary>
    /// <returns></returns>
    private List<AssemblyDetails> GetAssemblies()
    {
      List<AssemblyDetails> result = new List<AssemblyDetails>();
      AssemblyCacheEnum enumerator = new AssemblyCacheEnum(null);

      string assemblyName = enumerator.GetNextAssembly();
      // GetNextAssembly returns null when the enumeration is finished.
      while (assemblyName != null)
      {
        AssemblyDetails assemblyInfo = DisplayName2AssemblyDetails(assemblyName);
        result.Add(assemblyInfo);
        assemblyName = enumerator.GetNextAssembly();
      }
      // The sort uses the comparison defined by AssemblyDetails.
      result.Sort();
      return result;
    }

    /// <summary>
    /// Get an assembly info object from an assembly display name
    /// </summary>
    /// <param name="name">Full name of assembly</param>
    /// <returns>Assembly info object</returns>
    private static AssemblyDetails DisplayName2AssemblyDetails(string name)
    {
      // A display name looks like "Name, Version=..., Culture=...". Element 1 is expected to be
      // the version, with a leading space, and the version is left unset otherwise. A name without
      // a comma throws here.
      string[] propertyList = name.Split(',');

      //Name always occupies the first element.
      AssemblyDetails assemblyDetails = new AssemblyDetails();
      assemblyDetails.name = propertyList[0];
      string[] verList = propertyList[1].Split('=');
      if (verList.Length == 2 && verList[0].Equals(" Version"))
      {
        assemblyDetails.version = verList[1];
      }

      assemblyDetails.path = AssemblyCache.QueryAssemblyInfo(name);
      return assemblyDetails;
    }

    /// <summary>
    /// Load assembly main implemintion
    /// </summary>
    /// <param name="path">Full patn of the assembly</param>
    /// <returns>The assembly name</returns>
    public Reply LoadAssembly(string path)
    {
      Assembly assembly = null;
      AssemblyName assemblyName = null;
      Reply reply = new Reply(); 
      try
      {
        // GetAssemblyName reads the identity without loading, so an invalid file fails here with
        // LOAD_FAILED. Note that LoadFile runs before the duplicate check, so an ALREADY_LOADED
        // reply still loads the file.
        assemblyName = AssemblyName.GetAssemblyName(path);
        assembly = Assembly.LoadFile(path);
      }
      catch (Exception e)
      {
        throw new DotNetException(new Result(ResultCode.LOAD_FAILED, e.Message));
      }
      bool guiThreadExecution = false;
      // The check uses the simple name, so a different version with the same name counts as
      // already loaded, and guiThreadExecution stays false.
      if (assemblies.ContainsKey(assemblyName.Name))
      {
        reply.result = new Result(ResultCode.ALREADY_LOADED);
      }
      else
      {
        guiThreadExecution = AssemblyReferencesInfo.checkAllReferenceAssemblies(assembly,new AssemblyReferencesInfo.checkAssembly(isGuiThreadExecution));
        addAssembly(assembly);
        assemblyPaths.Add(assembly.GetName().Name, path);
      }
      reply.data = new AssemblyBasicProperties(assemblyName, guiThreadExecution);
      return reply;
    }

    /// <summary>
    /// Add assmbly to the loaded assemblies collection and add it to the types tree
    /// </summary>
    /// <param name="assembly">The assembly</param>
    private void addAssembly(Assembly assembly)
    {
      // The assembly is registered by simple name before the tree is built, so removeAssembly can
      // undo both steps if building the tree fails.
      AssemblyName assemblyName = assembly.GetName();
      AssemblyProperty assemblyProperty = new AssemblyProperty(assembly, assemblyName);
      // Add throws on a duplicate simple name. LoadAssembly checks for this before calling.
      assemblies.Add(assemblyName.Name, assemblyProperty);
      try
      {
        addAssemblyToTree(assemblyProperty);
      }
      catch (Exception e)
      {
        // Removes the nodes added so far and the entry in assemblies, so a failed load leaves no
        // partial state behind.
        removeAssembly(assemblyProperty);
        throw new DotNetException(new Result(ResultCode.LOAD_FAILED, e.Message));
      }
    }

    /// <summary>
    /// Add assemlby to types tree
    /// </summary>
    /// <param name="assemblyName"></param>
    private void addAssemblyToTree(AssemblyProperty assemblyProperty)
    {

      Type[] types = assemblyProperty.Assembly.GetExportedTypes();
      //each node is a namesapce
      foreach (Type type in types)
      {
        // Generic types are left out of the tree, and delegates are filtered out below.
        if (!type.IsGenericType && 
            (type.IsClass || type.IsInterface || type.IsEnum || type.IsValueType || type.IsAbstract ))
        {
          //filter out the Delegates
         
          if (!type.IsSubclassOf(delegateType))
          {
            // The namespace node is added before its type, so the type always finds its parent. A
            // type with no namespace goes under the empty name.
            NamespaceProperties namespaceProperties = new NamespaceProperties(type.Namespace == null ? "" : type.Namespace, assemblyProperty);
            addObjectProperties(namespaceProperties);

            TypeProperties typeProperties = new TypeProperties(type.FullName, assemblyProperty, type, type.Name);                
            addObjectProperties(typeProperties);          
          }
        }
      }
    }

    /// <summary>
    /// Adds op under its parent node and creates any missing parent namespaces recursively first.
    /// For example, adding A.B.C when only A exists creates A.B and then adds C. Every node is also
    /// registered with the owning assembly so that it can be removed on unload.
    /// </summary>
    private Node<ObjectPropertiesCollection> addObjectProperties(ObjectProperties op)
    {
      Node<ObjectPropertiesCollection> parentNode = typesTree.GetNode(op.ParentKey.GetHashCode());
      if (parentNode == null)
      {
        NamespaceProperties namespaceProperties = new NamespaceProperties(op.ParentFullName, op.AssemblyProperty);
        parentNode = addObjectProperties(namespaceProperties);
      }
      Node<ObjectPropertiesCollection> node = typesTree.Add(parentNode, op);
      op.AssemblyProperty.addNode(node);
      return node;
    }

    /// <summary>
    /// the main unload assembly impl.
    /// </summary>
    /// <param name="name">Assebly name."</param>
    private void doUnloadAssembly(string name)
    {
      AssemblyProperty assemblyProperty = null;
      if (!assemblies.TryGetValue(name, out assemblyProperty))
      {
        throw new DotNetException(new Result(ResultCode.ASSEMBLY_NOT_FOUND));
      }
      removeAssembly(assemblyProperty);
    }

    /// <summary>
    /// Removes an assebmly from the loaded assmblies list and from the types tree
    /// </summary>
    /// <param name="assemblyName">The assembly</param>
    private void removeAssembly(AssemblyProperty assemblyProperty)
    {
      // Tree nodes are removed before the dictionary entries. The Assembly itself stays loaded in
      // the AppDomain.
      assemblyProperty.removeAllNodes();
      assemblies.Remove(assemblyProperty.AssemblyName.Name);
      assemblyPaths.Remove(assemblyProperty.AssemblyName.Name);
    }

    /// <summary>
    /// main getAssemblyProperties impl.
    /// </summary>
    /// <param name="name"></param>
    private AssemblyProperties getAssemblyProperties(string name)
    {
      AssemblyProperty myAssemblyProperty = null;
      if (!assemblies.TryGetValue(name, out myAssemblyProperty))
      {
        throw new DotNetException(new Result(ResultCode.ASSEMBLY_NOT_FOUND));
      }
      AssemblyProperties result = new AssemblyProperties();
      Assembly assembly = myAssemblyProperty.Assembly;

      object[] customAttr = assembly.GetCustomAttributes(typeof(AssemblyCultureAttribute), false);
      if (customAttr.Length > 0)
      {
        result.culture = ((AssemblyCultureAttribute)customAttr[0]).Culture;
      }
      else
      {
        result.culture = "";
      }
      customAttr = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
      if (customAttr.Length > 0)
      {
        result.description = ((AssemblyTitleAttribute)customAttr[0]).Title;
      }
      result.runtimeVersion = assembly.ImageRuntimeVersion;
      AssemblyName assemblyName = myAssemblyProperty.AssemblyName;
      result.identity = assemblyName.Name;
      result.version = assemblyName.Version.ToString();
      result.strongName = (assemblyName.GetPublicKey() != null && assemblyName.GetPublicKey().Length > 0);
      assemblyPaths.TryGetValue(name, out result.path);
      return result;
    }

    /// <summary>
    /// Checks weather a flag is set in the filter
    /// </summary>
    /// <param name="filter">Flags of the ElementTypes</param>
    /// <param name="flag">The flag to check</param>
    /// <returns></returns>
    private static bool FlagIsOn(long filter, ElementTypes flag)
    {
      return (filter & (int)flag) != 0;
    }

    /// <summary>
    /// main GetElementsList impl.
    /// </summary>
    /// <param name="typeName"></param>
    /// <param name="filter"></param>
    /// <param name="static"></param>
    private List<ElementInfo> GetTypesList(string typeName, long filter, bool isStatic)
    {
      Node<ObjectPropertiesCollection> typeNode = null;
      Dictionary<string, ElementInfo> dictionary = new Dictionary<string, ElementInfo>();
      ObjectProperties typeProperties = FindObjectProperties(typeName, out typeNode);
      if (typeProperties == null)
      {
        throw new DotNetException(new Result(ResultCode.TYPE_NOT_FOUND));
      }
      if (typeNode != null)
      {
        addElementsFromTree(filter, dictionary, typeNode);
      }

      if (typeProperties is TypeProperties)
      {
        // Base types and interfaces are walked too. Static lookups also use FlattenHierarchy in
        // the binding flags.
        List<Type> typeInheritanceChain = DotNetUtils.GetTypeAndInterfaceAncestors(((TypeProperties)typeProperties).Type, true);
        foreach (Type type in typeInheritanceChain)
        {
          addElementsFromType(filter, isStatic, dictionary, type);
        }      
      }

      List<ElementInfo> elementInfoList = new List<ElementInfo>(dictionary.Values);
      // The list is sorted by name, ignoring case.
      elementInfoList.Sort(delegate(ElementInfo elementInfo1, ElementInfo elementInfo2) { return string.Compare(elementInfo1.name, elementInfo2.name, true); });
      return elementInfoList;
    }

    private ObjectProperties FindObjectProperties(string typename)
    {
      Node<ObjectPropertiesCollection> typeNode = null;
      return FindObjectProperties(typename, out typeNode);
    }

    private ObjectProperties FindObjectProperties(string typename, out Node<ObjectPropertiesCollection> node)
    {

      ObjectProperties result = null;
      // Tree nodes are keyed by the hash code of the full name, so two names with the same hash
      // would resolve to the same node.
      node = typesTree.GetNode(typename.GetHashCode());
      if (node != null)
      {
        // When several entries share one node, the first one is used.
        result = node.Data[0];
      }
      else
      {//Try arrays
        // For an array name such as "System.Int32[]", the node is looked up under the element
        // type's name, and the array type is then taken from that element's assembly.
        string[] typenameParts = typename.Split('[');
        // Only the text before the first '[' is used for the lookup.
        if (typenameParts.Length > 1) //the only 2nd can be ']'
        {
          node = typesTree.GetNode(typenameParts[0].GetHashCode());
          // The element type must be a valid, unambiguous type node, not a namespace.
          if (node != null && node.Data.isValid && node.Data[0] is TypeProperties)
          {
            //create array ObjectProperties argument based on ArrayName
            Assembly ass = node.Data[0].AssemblyProperty.Assembly;
            // If the element type's assembly cannot resolve this array name, type is null and the
            // next line throws.
            Type type = ass.GetType(typename); //assembly ass containd data for type "System.Int32[]"
            result = new TypeProperties(type.FullName, node.Data[0].AssemblyProperty, type, type.Name);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Add all elements of given type
    /// </summary>
    /// <param name="filter">types to include</param>
    /// <param name="dictionary">dictionary to add the elements to</param>
    /// <param name="type">the type</param>
    private static void addElementsFromType(long filter, bool isStatic, Dictionary<string, ElementInfo> dictionary, Type type)
    {
      BindingFlags bindingFlags = getBindingFlags(isStatic);

      //Add members to list
      if (FlagIsOn(filter, ElementTypes.Event))
      {
        addToList(dictionary, type.GetEvents(bindingFlags));
      }
      if (FlagIsOn(filter, ElementTypes.Field))
      {
        addToList(dictionary, type.GetFields(bindingFlags));
      }
      if (FlagIsOn(filter, ElementTypes.Method))
      {
        addToList(dictionary, type.GetMethods(bindingFlags));
      }
      if (FlagIsOn(filter, ElementTypes.Property))
      {
        addToList(dictionary, type.GetProperties(bindingFlags));
      }
    }
    internal static BindingFlags getBindingFlags(bool isStatic)
    {

      // Exactly one of static or instance public members is searched. Static lookups include
      // inherited static members.
      BindingFlags bindingFlags = BindingFlags.Default; //only one assignment - static or not
      if (isStatic)
      {
        bindingFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;
      }
      else
      {
        bindingFlags = BindingFlags.Instance | BindingFlags.Public;
      }
      return bindingFlags;
    }

    internal static bool isMemeberStatic(MemberInfo member)
    {
      bool isStatic = false;
      if (member.ReflectedType != null)
      {
        // A member counts as static if any public static member with that name exists, including
        // inherited ones, so an instance overload that shares a static name is reported as static.
        isStatic = member.ReflectedType.GetMember(member.Name, getBindingFlags(true)).Length > 0;
      }
      return isStatic;
    }

    /// <summary>
    /// Add all elemts from types treen node
    /// </summary>
    /// <param name="filter">types to inclue</param>
    /// <param name="dictionary">dictionary to add the elements to</param>
    /// <param name="node">the node</param>
    private static void addElementsFromTree(long filter, Dictionary<string, ElementInfo> dictionary, Node<ObjectPropertiesCollection> node)
    {
      // Tree children are added only when at least one of the type, nested type or namespace flags
      // is set, and each child then has to match its own flag.
      if (FlagIsOn(filter, (ElementTypes.TypeInfo | ElementTypes.NestedType | ElementTypes.Namespace)))
      {
        List<ObjectPropertiesCollection> typesCollectionList = node.GetChildrenData();

        ObjectProperties objectProperties;
        foreach (ObjectPropertiesCollection typesCollection in typesCollectionList)
        {
          objectProperties = typesCollection[0];
          // The first entry under a name wins. Because tree children go in first, a child type
          // hides a member with the same name.
          if (FlagIsOn(filter, objectProperties.ElementType) && !dictionary.ContainsKey(objectProperties.Name))
          {
            dictionary.Add(objectProperties.Name, objectProperties.ToElementInfo());
          }
        }
      }
    }

    /// <summary>
    /// Adds member infos to the dictionary
    /// </summary>
    /// <param name="dictionary"></param>
    /// <param name="memberInfolist"></param>
    private static void addToList(Dictionary<string, ElementInfo> dictionary, MemberInfo[] memberInfolist)
    {
      if (memberInfolist != null)
      {
        foreach (MemberInfo memberInfo in memberInfolist)
        {
          // Names are kept once, so overloads appear as a single entry. The derived type comes
          // first in the chain, so its member hides one from a base.
          if (isSupported(memberInfo, true) && !dictionary.ContainsKey(memberInfo.Name))
          {
            dictionary.Add(memberInfo.Name, new ElementInfo(memberInfo));
          }
        }
      }
    }

    /// <summary>
    ///  Filter out unsupported members.
    /// </summary>
    /// <param name="memberInfo"></param>
    /// <returns></returns>
    private static bool isSupported(MemberInfo memberInfo, bool forList)
    {
      switch (memberInfo.MemberType)
      {
        case MemberTypes.Constructor:
          // Generic constructors are filtered out only for detailed lookups.
          if (!forList)
          {
            ConstructorInfo constructor = (ConstructorInfo)memberInfo;
            if (constructor.ContainsGenericParameters || constructor.IsGenericMethod)
            {
              return false;
            }
          }
          break;

        case MemberTypes.Event:
          if (((EventInfo)memberInfo).IsSpecialName) { return false; }
          break;

        case MemberTypes.Field:
          if (((FieldInfo)memberInfo).IsSpecialName) { return false; }
          break;

        case MemberTypes.Method:
          MethodInfo method = (MethodInfo)memberInfo;
          if (method.IsSpecialName || method.ContainsGenericParameters || method.IsGenericMethod)
          {
            return false;
          }
          else if (method.ReflectedType.IsArray && (method.Name.Equals("Get") || method.Name.Equals("Set") || method.Name.Equals("Address")))
          {
            return false;
          }
          break;

        case MemberTypes.Property:
          PropertyInfo property = (PropertyInfo)memberInfo;
          if (property.IsSpecialName)
          {
            return false;
          }
          else if (property.GetIndexParameters().Length != 0 && forList)
          {//We will not show indexed properties, but in MgD we will code it as a method property.
            return false;
          }
          break;

        default:
          break;
      }
      return true;
    }

    /// <summary>
    /// main GetTypeDescription impl.
    /// </summary>
    /// <param name="typeName"></param>
    /// <param name="name"></param>
    /// <param name="signature"></param>
    /// <returns></returns>
    private ElementDetailedInfo GetDetailedInfo(string typeName, string name, string signature)
    {
      Node<ObjectPropertiesCollection> parentNode = null;
      ObjectProperties typeProperties = FindObjectProperties(typeName, out parentNode);
      if (typeProperties == null)
      {
        throw new DotNetException(new Result(ResultCode.TYPE_NOT_FOUND));
      }
      ElementDetailedInfo result = null;
      ParametersSiganture inParams = null;
      //prepare input parameters
      if (!string.IsNullOrEmpty(signature))
      {
        inParams = (ParametersSiganture)XMLUtils.Deserialze(signature, typeof(ParametersSiganture));
      }

      // A null parentNode means the type was found outside the tree, as an array. That case is
      // reported as not found.
      if (parentNode != null)
      {
        // A node with several entries is ambiguous, because the name is defined by more than one
        // loaded assembly.
        if (!typesTree.isValid(parentNode))
        {
          throw new DotNetException(new Result(ResultCode.AMBIGIOUS_TYPE, parentNode.Data + " is ambiguous"));
        }
        ObjectProperties myObjectProperties = lookInTree(parentNode, name);
        if (myObjectProperties != null)
        {
          result = GetTypeInfoOrConstructorInfo(myObjectProperties, inParams);
        }
        else if (string.IsNullOrEmpty(name))
        {//there is no parent to lokk in so we get the infp from typeProperties
          // An empty name asks for the type or namespace itself, or for its constructor when a
          // signature is given.
          result = GetTypeInfoOrConstructorInfo(typeProperties, inParams);
        }
        else if (parentNode.Data[0] is TypeProperties)
        {
          result = lookInTypeMemebers(((TypeProperties)typeProperties).Type, name, inParams);
          if (result == null)
          {
            throw new DotNetException(new Result(ResultCode.MEMBER_NOT_FOUND, typeName + " does not contain definition of " + name));
          }
        }
        else
        {
          throw new DotNetException(new Result(ResultCode.INVALID_TYPE, typeName + " does not contain definition of " + name));
        }
      }
      else
      {//the parent was never fount
        throw new DotNetException(new Result(ResultCode.TYPE_NOT_FOUND, "Type/Namespace " + typeName + " not found"));
      }

      return result;
    }

    private ElementDetailedInfo GetTypeInfoOrConstructorInfo(ObjectProperties typeProperties, ParametersSiganture inParams)
    {
      ElementDetailedInfo result = null;
      if (inParams != null)
      {
        if (typeProperties is TypeProperties)
        {
          Type type = ((TypeProperties)typeProperties).Type;
          result = lookInTypeMemebers(type, ".ctor", inParams);
          if (result == null)
          {
            ResultCode resultCode;
            // Abstract and sealed together means a static class.
            if (type.IsAbstract)
            {
              if (type.IsSealed)
              {
                resultCode = ResultCode.NO_CONSTRUCTOR_FOR_STATIC_CLASS;
              }
              else
              {
                resultCode = ResultCode.NO_CONSTRUCTOR_FOR_ABSTRACT_CLASS;
              }
            }
            else
            {
              resultCode = ResultCode.NO_PUBLIC_CONSTRUCTOR;
            }
            throw new DotNetException(new Result(resultCode, typeProperties + " does not have a public constructor"));
          }
        }
        else
        {
          throw new DotNetException(new Result(ResultCode.INVALID_TYPE, typeProperties + " is a namespace and can not have a signature"));
        }
      }
      else
      {
        result = typeProperties.ToElementDetailedInfo();
      }
      return result;
    }

    /// <summary>
    /// Looks in the loaded types tree under 'parentNode' for the element that respects 'name'
    /// </summary>
    /// <param name="parentNode"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    private ObjectProperties lookInTree(Node<ObjectPropertiesCollection> parentNode, string name)
    {
      ObjectProperties myObjectProperties = null;
      if (name != "[]")
      {
        // Tries the nested name with '.' first and then with the '+' form that reflection uses for
        // nested types.
        string fullname = parentNode.Data.FullName + "." + name;
        myObjectProperties = FindObjectProperties(fullname);
        if (myObjectProperties == null)
        {//also try with "+" - this hapens with nested types
          fullname = parentNode.Data.FullName + "+" + name;
          myObjectProperties = FindObjectProperties(fullname);
        }
      }
      return myObjectProperties;
    }

    /// <summary>
    ///  /// Looks in type for member
    /// </summary>
    /// <param name="parentNode"></param>
    /// <param name="name">element name</param>
    /// <returns></returns>
    private ElementDetailedInfo lookInTypeMemebers(Type type, string name, ParametersSiganture inParams)
    {
      ElementDetailedInfo dataType = null;
      // "[]" asks for the element type of an array instead of a member.
      if (name != "[]")
      {
        MemberInfo[] memberInfos = DotNetUtils.GetPotentialMemeberInfos(type, name, BindingFlags.Instance |
            BindingFlags.Static | BindingFlags.Public, //FlattenHierarchy not needed as we climbed the tree
            true);
        // A type with an implicit default constructor has no ConstructorInfo to match, so an empty
        // signature for ".ctor" is answered by building it instead.
        if (name.Equals(".ctor") && hasDefaultConstructor(type) && inParams != null && inParams.list.Count == 0)
        {
          dataType = GetDefaultConstructor(name, type);
        }
        else if (memberInfos.Length > 0)
        {
          MemberInfo memberInfo = matchMemeber(memberInfos, inParams);
          if (isSupported(memberInfo, false))
          {
            dataType = new ElementDetailedInfo(memberInfo);
          }
        }
      }
      else
      {//if there is a hypen guivhig you an array so the array element datatype
        if (!type.IsArray)
        {
          throw new DotNetException(new Result(ResultCode.INVALID_TYPE, "Type " + type + " is not an array"));
        }
        if (type.GetElementType() == null)
        {
          throw new DotNetException(new Result(ResultCode.INVALID_TYPE, "Type " + type + " does not have an element type"));
        }
        dataType = new ElementDetailedInfo(type.GetElementType());
      }
      return dataType;
    }

    /// <summary>
    /// Returns null when a parameterless constructor is declared (even a non-public one). Otherwise
    /// it builds a description for the constructor that the runtime supplies implicitly.
    /// </summary>
    private ElementDetailedInfo GetDefaultConstructor(string name, Type type)
    {//CLR adds a default constructor so we do the reverse

      MemberInfo[] members = type.GetMember(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);

      // The cast assumes every member named ".ctor" is a ConstructorInfo.
      foreach (ConstructorInfo constructorInfo in members)
      {
        if (constructorInfo.GetParameters().Length == 0) //to be sure it is the default constructor
        {
          return null;//it really has a default constructor
        }
      }      
      return new ElementDetailedInfo(name, ElementTypes.Constructor, type.FullName);
    }

    /// <summary>
    /// Checks if type has an indexer
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    internal static bool HasIndexer(Type type)
    {
      bool result = false;
      try
      {
        // Several overloaded indexers throw AmbiguousMatchException, which still means an indexer
        // exists. Any other error counts as no indexer.
        result = type.GetProperty("Item") != null;
      }
      catch (AmbiguousMatchException)
      {
        result = true;
      }
      catch 
      {
      }
      return result;
    }

    /// <summary>
    /// Gets the signature options of a .NET object member
    /// </summary>
    /// <param name="typeName">The full name of the type</param>
    /// <param name="name">Name of the element</param>
    /// <param name="elementType">The subject element type</param>
    /// <param name="isStatic">weather the element is static</param>
    /// <returns></returns>
    private List<Signature> GetSignature(string typeName, string name, ElementTypes elementType, bool isStatic)
    {
      Type type = FindType(typeName);
      List<Signature> result = null;
      BindingFlags bindingFlags = getBindingFlags(isStatic);
      switch (elementType)
      {
        case ElementTypes.Constructor:
          result = GetConstructorSignatures(type, bindingFlags);
          break;
        case ElementTypes.Event:
          result = GetEventSignatures(type, name, bindingFlags);
          break;
        case ElementTypes.Method:
          result = GetMethodsSignatures(type, name, bindingFlags);
          break;
        case ElementTypes.Property:
          result = GetPropertySignatures(type, name, bindingFlags);
          break;
      }
      return result;
    }
    /// <summary>
    /// Find the type in any of the assemblies that are loaded
    /// </summary>
    /// <param name="assembly"></param>
    /// <returns></returns>
    private Type FindType(string typeName)
    {
      ObjectProperties typeProperties = FindObjectProperties(typeName);
      if (typeProperties == null)
      {
        throw new DotNetException(new Result(ResultCode.TYPE_NOT_FOUND, typeName + " is not found"));
      }
      if (!(typeProperties is TypeProperties))
      {
        throw new DotNetException(new Result(ResultCode.INVALID_TYPE, typeProperties + " is not a type"));
      }
      return ((TypeProperties)typeProperties).Type;
    }

    /// <summary>
    /// Gets a list of method signature
    /// </summary>
    /// <param name="type">The type the method is associated with</param>
    /// <param name="name">The method name</param>
    /// <param name="bindingFlags">Flags for method signature search</param>
    /// <returns></returns>
    private List<Signature> GetMethodsSignatures(Type type, string name, BindingFlags bindingFlags)
    {
      List<Signature> results = new List<Signature>();

      MemberInfo[] member = DotNetUtils.GetPotentialMemeberInfos(type, name, bindingFlags, true);

      foreach (MemberInfo memberInfo in member)
      {
        MethodInfo methodInfo = memberInfo as MethodInfo;
        if (methodInfo != null && isSupported(methodInfo, false))
        {
          // Each signature is named with the requested name and records the type that declares the
          // method.
          Signature signature = new Signature(name, methodInfo.GetParameters(), new RetVal(methodInfo.ReturnParameter.ParameterType), methodInfo.DeclaringType.FullName);
          results.Add(signature);
        }
      }
      return results;
    }

    /// <summary>
    /// Gets a list of property (indexer) signature
    /// </summary>
    /// <param name="type">The type the property is associated with</param>
    /// <param name="name">The property name</param>
    /// <param name="bindingFlags">Flags for property signature search</param>
    /// <returns></returns>
    private List<Signature> GetPropertySignatures(Type type, string name, BindingFlags bindingFlags)
    {
      List<Signature> results = new List<Signature>();
      MemberInfo[] member = DotNetUtils.GetPotentialMemeberInfos(type, name, bindingFlags, true);

      foreach (MemberInfo memberInfo in member)
      {
        PropertyInfo propertyInfo = memberInfo as PropertyInfo;
        if (propertyInfo != null)
        {
          Signature signature = new Signature(name, propertyInfo.GetIndexParameters(), new RetVal(propertyInfo.PropertyType), propertyInfo.DeclaringType.FullName);
          results.Add(signature);
        }
      }
      return results;
    }

    /// <summary>
    /// Value types always count as having a parameterless constructor. A concrete class counts only
    /// when reflection shows no constructor at all, public or not.
    /// </summary>
    private bool hasDefaultConstructor(Type type)
    {
      if (type.IsValueType)
      {
        return true;
      }
      else if (type.IsAbstract)
      {
        return false;
      }
      else
      {
        //clr adds default constructur so we do the revrese

        ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (constructors.Length == 0)
        {
          return true;
        }
      }
      return false;

    }

    /// <summary>
    /// Gets a list of constructor signature
    /// </summary>
    /// <param name="type">The type the constructor is associated with</param>    
    /// <param name="bindingFlags">Flags for constructor signature search</param>
    /// <returns></returns>
    private List<Signature> GetConstructorSignatures(Type type, BindingFlags bindingFlags)
    {
      List<Signature> results = new List<Signature>();

      ConstructorInfo[] constructors = type.GetConstructors(bindingFlags);
      // The implicit constructor has no ConstructorInfo, so its signature is added first, with no
      // parameters and the type itself as the return value.
      if (hasDefaultConstructor(type))
      {
        //clr add default constructor for valuetype - see.net reflector
        Signature valueTypeDefaultCtor = new Signature(".ctor", null, new RetVal(type), type.FullName);

        results.Add(valueTypeDefaultCtor);        
      }

      //now get a list of all other non-generic constructors
      foreach (ConstructorInfo constructor in constructors)
      {
        Signature signature = new Signature(constructor.Name, constructor.GetParameters(), new RetVal(constructor.ReflectedType), constructor.DeclaringType.FullName);
        results.Add(signature);
      }
      return results;
    }

    /// <summary>
    /// Gets a list of event signature
    /// </summary>
    /// <param name="type">The type the evetn is associated with</param>
    /// <param name="name">The event name</param>
    /// <param name="bindingFlags">Flags for event signature search</param>
    /// <returns></returns>
    private List<Signature> GetEventSignatures(Type type, string name, BindingFlags bindingFlags)
    {
      List<Signature> results = new List<Signature>();
      // A missing event gives an empty list, not an error.
      EventInfo eventInfo = type.GetEvent(name, bindingFlags);

      if (eventInfo != null)
      {
        Signature signature = new Signature(name, GetEventParameterTypes(eventInfo), null, eventInfo.DeclaringType.FullName);
        // An event always has exactly one signature, which takes its parameters from the handler
        // delegate's Invoke and has no return value.
        results.Add(signature);	//Bug 690: Only one signature for a .Net event.
        //For a method (again) signature is built around parameters and retval but for events there can be only one signature.

        //find the description attribute of the event
        EventDescriptorCollection events = TypeDescriptor.GetEvents(type);
        EventDescriptor ed = events.Find(name, false);
        if (ed != null)
        {
          signature.Desciption = ed.Description;
        }        
      }
      return results;
    }

    /// <summary>
    /// This method returns the Basic Parameter list that the event handler has. (EventArgs e)
    /// </summary>
    /// <param name="eventsInfo">The eventsInfo.</param>
    /// <returns></returns>
    private static ParameterInfo[] GetEventParameterTypes(EventInfo eventsInfo)
    {
      Type invokerType = eventsInfo.EventHandlerType;
      // Only a handler whose base type is exactly MulticastDelegate is accepted, so an indirectly
      // derived handler type is rejected.
      if (invokerType.BaseType != typeof(MulticastDelegate))
      {
        throw new DotNetException(new Result(ResultCode.MEMBER_NOT_FOUND, eventsInfo.Name + "is not a delegate."));
      }
      MethodInfo invokeMethod = invokerType.GetMethod("Invoke");
      if (invokeMethod == null)
      {
        throw new DotNetException(new Result(ResultCode.MEMBER_NOT_FOUND, eventsInfo.Name + "is not a delegate."));
      }

      return invokeMethod.GetParameters();
    }

    //------------------------************* Utils Functions ***************-----------------------

    /// <summary>
    /// Converty Full Name Space to Display Name Space 
    /// </summary>
    /// <param name="fullName"></param>
    /// <returns></returns>
    internal static string FullName2DisplayName(string fullName)
    {
      // Nested types are shown with '.', and a by-ref type loses its '&'. For example, "A+B&"
      // gives "A.B".
      string displayName = null;
      if (fullName != null)
      {
        displayName = fullName.Replace('+', '.');
        int index = fullName.IndexOf('&');
        if (index != -1)
        {
          displayName = displayName.Remove(index);
        }
      }
      return displayName;
    }

    /// <summary>
    /// A comparer for alphabetically sorting elementInfos by name
    /// </summary>    
    /// <param name="elementInfo1"></param>
    /// <param name="elementInfo2"></param>
    /// <returns></returns>
    internal static int CompareByName(BrowsableProperty elementInfo1, BrowsableProperty elementInfo2)
    {
      return string.Compare(elementInfo1.displayName, elementInfo2.displayName, true);
    }

    /// <summary>
    ///Gets collection of browsabel properites of type.
    ///The Browsable properties.type are assumed to be well-defined because they where verified in GetTypeDescription and in GetSignature.
    ///</summary>
    /// <param name="typeName">the full name of the type</param>
    /// <returns>XML describing the  browsable properties</returns>
    private BrowsableData BrowsableProperties(string typeName)
    {
      List<BrowsableProperty> result = new List<BrowsableProperty>();
      Dictionary<string, Category> categoryHash = new Dictionary<string, Category>();
      Type type = FindType(typeName);
      if (type != null)
      {
        // An instance is created by name so that BrowsableProperty can read current values. It is
        // null when the type has no public parameterless constructor.
        object instance = null;
        try
        {
          instance = type.Assembly.CreateInstance(typeName);
        }
        catch (MissingMethodException) { }
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(type);
        foreach (PropertyDescriptor propertyDescription in properties)
        {        
          if (ShouldBeDisplayed(propertyDescription))
            {
              Category myCategory = null;
              BrowsableProperty browsableProperty = new BrowsableProperty(propertyDescription, instance);
              result.Add(browsableProperty);
              string category = propertyDescription.Category;
              // Properties without a category are grouped under the empty name.
              if (category == null)
              {
                category = "";
              }
              if (!categoryHash.TryGetValue(category, out myCategory))
              {
                myCategory = new Category(category);
                categoryHash.Add(category, myCategory);
              }
              myCategory.Add(browsableProperty);
            }
        }
        result.Sort(CompareByName); //Sort the browsable properties by name         

        // The temporary instance is disposed once its values have been read.
        if (instance is IDisposable)//some objects (System.Drawing.Graphics) implements disposable interface 
        {
          ((IDisposable)instance).Dispose();
        }
      }
      // This runs after the name sort, so which property keeps its original id depends on the
      // alphabetical order.
      fixDoubleIds(result); //for some reaon PropertyDescriptor.GetHashCode() does not produced unique ids
      return new BrowsableData
      {
        BrowsablePropertiesList = result,
        CategoriesList = GetCategories(categoryHash)
      };
    }

    const int GENERIC_PROPERTY_BASE_ID = 10000;

    private bool ShouldBeDisplayed(PropertyDescriptor prop)
    {
      bool browsablePropertie = false;

      string name = prop.Name;
      // These layout and state properties are never listed, even when they are browsable.
      if (!(name.Equals("Location") || name.Equals("Size") || name.Equals("TabIndex") ||
        name.Equals("TabStop") || name.Equals("Enabled") || name.Equals("Visible")))
      {
        browsablePropertie = prop.IsBrowsable;
      }
      return browsablePropertie;
    }

    /// <summary>
    /// Turns a hash into an id of at least 10000. For example, -80 gives 20 and then 10020, and
    /// 50000 gives 12500.
    /// </summary>
    internal static int GetPropertyId(int id)
    {
      id = Math.Abs(id) / 4;
      if (id < GENERIC_PROPERTY_BASE_ID) { id += GENERIC_PROPERTY_BASE_ID; }
      return id;
    }

    /// <summary>
    /// Gives every property a distinct id. On a collision it tries id+1, repeating until the id
    /// is free. The first property in sorted order keeps its id.
    /// </summary>
    private void fixDoubleIds(List<BrowsableProperty> propertyList)
    {
      Dictionary<int, int> ids = new Dictionary<int, int>();
      int id;
      foreach (BrowsableProperty browsableProperty in propertyList)
      {
        id = browsableProperty.id;
        while (ids.ContainsKey(id))
        {
          // The next id is tried. Normalizing id+1 again could give the same id back (13334
          // gives 13333), so it is not normalized.
          id += 1;
        }
        ids.Add(id, id);
        browsableProperty.id = id;
      }
    }

    private static List<Category> GetCategories(Dictionary<string, Category> categoryHash)
    {
      List<Category> result = new List<Category>();
      result.AddRange(categoryHash.Values);

      result.Sort(delegate(Category elementInfo1, Category elementInfo2) { return string.Compare(elementInfo1.name, elementInfo2.name, true); });
      // Categories are sorted by name, ignoring case, and then numbered. Each category's idx is
      // its position in that order.
      for (int index = 0; index < result.Count; ++index)
      {
        Category category = result[index];
        category.idx = index;
        category.SortProperties();
      }
      return result;
    }

    private MagicType MagicTypeDesciptionToMagicType(MagicTypeDesciption mt)
    {
      // A vector becomes a VectorType whose cells are either a .NET type or a simple type. In both
      // branches FindType throws when a named type is not loaded.
      if (mt.storageAttr == StorageAttr.BlobVector)
      {
        //This is vector
        Type typeToUse = null;
        MagicType basicType;
        if (mt.cellStorageAttr == StorageAttr.BlobDotNet)
        {//Object type is .NetD
          typeToUse = FindType(mt.DotNetTypeName);
          basicType = new DotNetType(typeToUse, mt.byRef);
        }
        else
        {//Object type is simple type
          basicType = new SimpleMagicType(mt.cellStorageAttr, mt.byRef);
        }
        return new VectorType(mt.rank, basicType, mt.byRef);
      }
      else if (mt.storageAttr == StorageAttr.BlobDotNet)
      {//It is .NETObject
        Type typeToUse = FindType(mt.DotNetTypeName);

        return new DotNetType(typeToUse, mt.byRef);
      }
      else
      {//It is simple type
        return new SimpleMagicType(mt.storageAttr, mt.byRef);
      }
    }

    /// <summary>
    /// Both descriptions are deserialized and checked as target and source. The match weight is
    /// ignored here.
    /// </summary>
    private bool checkIfAssignableFrom(string typeName1xml, string typeName2xml, bool isExplicit)
    {
      MagicTypeDesciption mt1 = (MagicTypeDesciption)XMLUtils.Deserialze(typeName1xml, typeof(MagicTypeDesciption));
      MagicType magicType1 = MagicTypeDesciptionToMagicType(mt1);
      MagicTypeDesciption mt2 = (MagicTypeDesciption)XMLUtils.Deserialze(typeName2xml, typeof(MagicTypeDesciption));
      MagicType magicType2 = MagicTypeDesciptionToMagicType(mt2);
      int weight;
      return magicType1.isAssignableFrom(magicType2, isExplicit, out weight);
    }
    private static readonly Type delegateType = typeof(MulticastDelegate);

    /// <summary>
    /// Picks the one member that fits inParams. A method or an indexer needs a signature. A plain
    /// property or any other member is returned at the first hit, so the order of memberInfos
    /// matters for those.
    /// </summary>
    private MemberInfo matchMemeber(MemberInfo[] memberInfos, ParametersSiganture inParams)
    {

      int[] matchRanks;
      List<MemberMatch> matchedMemebers = new List<MemberMatch>();
      foreach (MemberInfo memberInfo in memberInfos)
      {
        if (memberInfo is MethodBase)
        {
          if (inParams == null)
          {
            throw new DotNetException(new Result(ResultCode.SIGNATURE_NOT_SUPPLIED, memberInfo.Name + " is a " + memberInfo.MemberType + " and must have a signature "));
          }
          else if (isMatch(inParams.list, getParameters(memberInfo), out matchRanks))
          {
            matchedMemebers.Add(new MemberMatch(memberInfo, matchRanks));
          }
        }
        else if (memberInfo is PropertyInfo)
        {
          ParameterInfo[] paramInfo = getParameters(memberInfo);
          if (paramInfo != null && paramInfo.Length > 0)
          {//property is an indexer
            if (inParams == null)
            {
              throw new DotNetException(new Result(ResultCode.SIGNATURE_NOT_SUPPLIED, memberInfo.Name + " is an indexer and must have a signature "));
            }
            else if (isMatch(inParams.list, paramInfo, out matchRanks))
            {
              matchedMemebers.Add(new MemberMatch(memberInfo, matchRanks));
            }
          }
          else
          {
            // A non-indexed property with exactly one argument is treated as a set, and the value
            // must be assignable to the property type. If it is not, this candidate is skipped,
            // and the loop may still reach NO_SIGNATURE_MATCH.
            if (inParams != null && inParams.list.Count == 1) //we support the setter in regular property withing MAG syntax A.x := 4
            {
              //check that the setter value contains the same type as the proprty.
              DotNetType dt = new DotNetType(((PropertyInfo)memberInfo).PropertyType, false);
              MagicType mt = MagicTypeDesciptionToMagicType(inParams.list[0]);
              int weight;
              if (!dt.isAssignableFrom(mt, false, out weight))
              {
                continue;
              }
            }
            // A plain property needs no overload resolution, so it is returned without ranking.
            return memberInfo;//only one property - no index
          }
        }
        else
        {
          return memberInfo;
        }
      }
      if (matchedMemebers.Count == 0)
      {
        throw new DotNetException(new Result(ResultCode.NO_SIGNATURE_MATCH));
      }
      else if (matchedMemebers.Count == 1)
      {
        return matchedMemebers[0].member;
      }
      // inParams is not null here, because every member that reaches the matched list required a
      // non-null signature.
      MemberInfo bestMatch = findBestMatch(matchedMemebers, inParams.list.Count);
      if (bestMatch == null)
      {
        throw new DotNetException(new Result(ResultCode.AMBIGIOUS_SIGNATURE_MATCH));
      }

      return bestMatch;
    }

    /// <summary>
    /// Narrows the candidates one argument at a time: for each position, sort by that argument's
    /// rank and mark invalid every candidate whose rank is worse than the lowest. A lower rank is a
    /// better match. For example, with ranks {0,2} and {1,0}, the first position drops the second
    /// candidate, even though it matches the second argument better.
    /// </summary>
    private MemberInfo findBestMatch(List<MemberMatch> matchedMemebers, int argsNumber)
    {
      for (int i = 0; i < argsNumber; i++)
      {
        matchedMemebers.Sort(delegate(MemberMatch memberMatch1, MemberMatch memberMatch2)
        {return memberMatch1.matchRanks[i].CompareTo(memberMatch2.matchRanks[i]);});
        int lownestRank = matchedMemebers[0].matchRanks[i];
        foreach (MemberMatch mm in matchedMemebers)
        {
          if (mm.matchRanks[i] > lownestRank)
          {
            mm.valid = false;
          }
        }
      }
      // Removes the candidates marked invalid. The index only advances when nothing is removed, so
      // that no element is skipped after a RemoveAt.
      for (int i = 0; i < matchedMemebers.Count; )
      {
        if (!matchedMemebers[i].valid)
        {
          matchedMemebers.RemoveAt(i);
        }
        else
        {
          i++;
        }
      }

      //still more than one - get the lowest number of parameters - should cover the params
      int lowestParamNumber = int.MaxValue;
      // Among the remaining candidates, the one with the fewest declared parameters wins. This
      // prefers a fixed overload over a params overload that accepts the same arguments.
      for (int i = 0; i < matchedMemebers.Count; )
      {
        if (matchedMemebers[i].parametersNumber < lowestParamNumber)
        {
          lowestParamNumber = matchedMemebers[i].parametersNumber;
        }
        i++;
      }
      for (int i = 0; i < matchedMemebers.Count; )
      {
        if (matchedMemebers[i].parametersNumber > lowestParamNumber)
        {
          matchedMemebers.RemoveAt(i);
        }
        else
        {
          i++;
        }
      }
      // Null means two or more candidates are still equally good, and matchMemeber reports that as
      // an ambiguous signature.
      return matchedMemebers.Count == 1 ? matchedMemebers[0].member : null;
    }


    private class MemberMatch
    {
      internal MemberInfo member;
      internal int[] matchRanks;
      internal int parametersNumber;
      internal bool valid;
      internal MemberMatch(MemberInfo member, int[] matchRanks)
      {
        this.member = member;
        this.matchRanks = matchRanks;
        this.parametersNumber = SeldaNex.getParameters(member).Length;
        this.valid = true;
      }
    }

    private static ParameterInfo[] getParameters(MemberInfo memberInfo)
    {
      if (memberInfo is MethodBase)
      {
        return ((MethodBase)memberInfo).GetParameters();
      }
      else if (memberInfo is PropertyInfo)
      {
        return ((PropertyInfo)memberInfo).GetIndexParameters();
      }
      else
      {
        return null;
      }
    }

    private int getParamsLength(MemberInfo memberInfo)
    {
      ParameterInfo[] paramInfo = getParameters(memberInfo);
      if (paramInfo == null)
      {
        return 0;
      }
      else
      {
        return paramInfo.Length;
      }
    }

    private bool isMatch(List<MagicTypeDesciption> args, ParameterInfo[] paramInfo, out int[] matchRanks)
    {//matches the arguments to the parameters
      // There is one rank slot per argument, not per parameter. Arguments that the params array
      // absorbs get their ranks in matchParams.
      matchRanks = new int[args.Count];
      bool isParams = false;
      if (paramInfo.Length >= 1)
      {
        isParams = DotNetUtils.IsParams(paramInfo[paramInfo.Length - 1]);
      }
      if (isParams)
      {
        // With params, the arguments may omit the params part but must cover every parameter
        // before it. For example, for f(int a, params object[] b), one argument is enough and zero
        // is not.
        if (args.Count < paramInfo.Length - 1)
        {
          return false; //must have at least the number of parameters before params
        }
      }
      else if (args.Count != paramInfo.Length)
      {
        return false; //must have exactly the same countr of parameters
      }


      // The loop walks the parameters, not the arguments. A missing argument (mt null) is only
      // allowed at the params position, where it hands over to matchParams.
      for (int i = 0; i < paramInfo.Length; i++) //iterate over the parameters - all oof then has be mathced - or use params
      {
        Type type = paramInfo[i].ParameterType;
        bool byRef = type.IsByRef;
        // A ref or out parameter appears as T&. The element type T is compared, and the by-ref
        // flag is carried separately.
        if (byRef) //in reflaction the type appears as "MyObject"&
        {
          type = type.GetElementType();
        }

        DotNetType dt = new DotNetType(type, byRef);
        MagicType mt = i >= args.Count ? null : MagicTypeDesciptionToMagicType(args[i]);
        if (mt == null || !dt.isAssignableFrom(mt, false, out matchRanks[i]))
        {
          // When the last parameter is params and does not take the argument directly as an array,
          // each trailing argument is tried against the element type instead.
          if (i == paramInfo.Length - 1 && isParams)
          {
            return matchParams(args, paramInfo, ref matchRanks);
          }
          else
          {
            return false;//no match
          }
        }
      }
      return true;
    }

    private bool matchParams(List<MagicTypeDesciption> args, ParameterInfo[] paramInfo, ref int[] matchRanks)
    {//match the last prams to the parmas parameter

      int p = paramInfo.Length - 1;

      //isParams = true
      Type type = paramInfo[p].ParameterType.GetElementType(); //because in reflect "params" hpapens to be a one dimantional array
      DotNetType dt = new DotNetType(type, false);
      // Starts at the params position and checks every remaining argument. When no arguments are
      // given for params, the loop does not run and the match succeeds.
      for (int i = p; i < args.Count; i++) //now all parameters should match to the param
      {
        MagicType mt = MagicTypeDesciptionToMagicType(args[i]);
        if (!dt.isAssignableFrom(mt, false, out matchRanks[i]))
        {
          return false; //no match
        }
        // Matching through params ranks one step worse than a direct match. For example, an exact
        // int-to-int rank of 0 becomes 1, so findBestMatch prefers the overload without params.
        matchRanks[i]++;//increase rank because params is less of an order
      }
      return true;
    }


    private CompiledAssembyProperties doCompileCode(string code, bool checkOnly, string language, bool mobile, string compactFrameworkPath)
    {
      Result result = new Result();
      CodeDomProvider complier = null;
      CompiledAssembyProperties cap = new CompiledAssembyProperties();
      // An unknown language is rejected before any provider is created.
      if (!CodeDomProvider.IsDefinedLanguage(language))
      {
        throw new DotNetException(new Result(ResultCode.PROVIDER_NOT_CONFIGURED, @"There is no provider configured for input language """ + language + @"""."));
      }
      // The v3.5 C# provider is used only when the provider type has an options constructor and
      // the language name is exactly "CSharp".
      if (isAdvancedProvider && language.Equals("CSharp"))
      {
        complier = getAdvancedCSharpProvider();
      }
      else
      {
        complier = CodeDomProvider.CreateProvider(language);
      }
      CompilerParameters cp = new CompilerParameters();
      // With checkOnly the assembly is still compiled, but in memory, so nothing is read from disk
      // later.
      if (checkOnly)
      {//even if you check only the assembly should be complied - hovwer it should not be loaded if checkOnly true
        cp.GenerateInMemory = true;
      }
      cp.CompilerOptions = GetComplieOptions(mobile, cp, language, compactFrameworkPath);
      // Level 4 reports all warnings. Warnings never affect success, only errors do.
      cp.WarningLevel = 4;
      CompilerResults compileResult;
      try
      {
        compileResult = complier.CompileAssemblyFromSource(cp, code);
      }
      catch (Exception e)
      {//the linq version 3.5 may not exist 
        if (isAdvancedProvider)
        {
          isAdvancedProvider = false;
          complier = CodeDomProvider.CreateProvider(language);
          compileResult = complier.CompileAssemblyFromSource(cp, code);
        }
        else
        {
          throw e;
        }
      }
      if (compileResult.Errors.Count > 0)
      {
        foreach (CompilerError compileError in compileResult.Errors)
        {
          if (compileError.IsWarning)
          {
            cap.compileWarnings.Add(compileError.ToString());
          }
          else
          {
            cap.compileErrors.Add(compileError.ToString());
          }
        }
      }
      cap.success = (cap.compileErrors.Count == 0);


      //if the assembly was complied OK convert it to a string (input and output)
      if (cap.success)
      {
        if (!checkOnly)
        {
        // Only reached when checkOnly is false, so PathToAssembly refers to a file on disk. Its
        // bytes are returned as Base64.
        FileStream fs = new FileStream(compileResult.PathToAssembly, FileMode.Open);
        BinaryReader br = new BinaryReader(fs);
        byte[] bytes = br.ReadBytes((int)fs.Length);
        fs.Close();
        fs.Dispose();
        cap.assembly = Convert.ToBase64String(bytes);

        AssemblyName[] referedAssemblies = compileResult.CompiledAssembly.GetReferencedAssemblies();
        AssemblyProperty assemblyProperty;
        foreach (AssemblyName referedAssemblyName in referedAssemblies)
        {
          string assemblyName = referedAssemblyName.Name;
          // Only references that are currently registered here, other than mscorlib, are reported,
          // as hash codes of their names.
          if (assemblyName != MSCORLIB && assemblies.TryGetValue(assemblyName, out assemblyProperty))
          {
            cap.referencedAssemblies.Add(DotNetUtils.GetHashCode(assemblyName));
          }
        }
        // The compiled assembly is checked with the same GUI-thread test used for loaded
        // assemblies.
        cap.isGuiThreadExecution = AssemblyReferencesInfo.checkAllReferenceAssemblies(compileResult.CompiledAssembly,
          new AssemblyReferencesInfo.checkAssembly(isGuiThreadExecution));
        }

      }
      return cap;

    }

    /// <summary>
    /// Every registered assembly except mscorlib is added as a reference. The C# compiler also gets
    /// their folders in /lib.
    /// </summary>
    private string GetComplieOptions(bool mobile, CompilerParameters param, string language, string compactFrameworkPath)
    {
      StringBuilder options = new StringBuilder();
      bool isCSharp = language.Equals("CSharp");
      if (mobile)
      {
        if (isCSharp)
        {
          // A mobile C# build leaves out the default config and the standard library and defines
          // the device symbols. It references the compact framework mscorlib from
          // compactFrameworkPath instead.
          options.Append("/noconfig /nostdlib /define:PocketPC;WindowsCE ");
        }
        param.ReferencedAssemblies.Add(Path.Combine(compactFrameworkPath, "WindowsCE\\mscorlib.dll"));
      }


      //add all referenced assemblies + folers + paths
      if (assemblyPaths.Count > 1)
      {
        StringBuilder libPath = new StringBuilder(isCSharp ? "/lib:" : "/libpath:");
        foreach (KeyValuePair<string, string> item in assemblyPaths)
        {
          if (item.Key != MSCORLIB)
          {
            string fullPath = item.Value;
            string directory = Path.GetDirectoryName(fullPath);
            int dirVolIndex = directory.IndexOf(Path.VolumeSeparatorChar);
            if (isCSharp)
            {//lib works with double qoutes and with one qout for whole drive letter.
              // If the volume separator is among the last two characters, the directory is a drive
              // root such as "C:\", and it is added without quotes. Other directories are quoted.
              // Each entry ends with a comma.
              if (dirVolIndex >= directory.Length - 2)
              {
                libPath.Append(directory).Append(',');
              }
              else
              {
                libPath.Append('"').Append(directory).Append('"').Append(',');
              }
            }
            param.ReferencedAssemblies.Add(fullPath);
          }
        }
        // The /libpath text built for other languages is never appended. Only the referenced paths
        // are used for them.
        if (isCSharp)
        {
          options.Append(libPath);
        }
      }

      return options.ToString();
    }

    /// <summary>
    /// Calling the normal contructor of CSharpCodeProvider will not enbale linq - it #3.0 or #3.5 must be specified
    /// </summary>
    /// <returns></returns>
    private static Microsoft.CSharp.CSharpCodeProvider getAdvancedCSharpProvider()
    {
      //Dictionary Key,v3.5 to detrmine language compatability version of CSharp compiler as needed for Linq
      Dictionary<string, string> extraCompilerProviderOptions = new Dictionary<string, string>(); //NEVER NULL!!!!
      // Without this option the provider compiles at the default language version. The option is
      // required for LINQ.
      extraCompilerProviderOptions.Add("CompilerVersion", "v3.5");
      return new Microsoft.CSharp.CSharpCodeProvider(extraCompilerProviderOptions);
    }
        /// <summary>
    /// Checks weather the executing qssembly of invokation has a Forms namespace as required to run in GUI threat
    /// </summary>
    /// <param name="AssemblyName">Assembly Name</param>
    /// <returns> True if executing assemlby is one of GUI namespaces </returns>
    internal bool isGuiThreadExecution(string AssemblyName)
    {
      // This is a substring test on the name, so any name that contains one of these strings, such
      // as "System.Drawing.Design", also counts.
      return AssemblyName.Contains("System.Windows.Forms") || AssemblyName.Contains("System.Drawing")
          || AssemblyName.Contains("System.ComponentModel"); //this namespace is for readonlyProperty;
    }

    private const string MSCORLIB = "mscorlib";
  }
}
