using System;
using System.Xml.Serialization;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using Utils = SeldaNex.SeldaNex;

namespace SeldaNex
{
    /// <summary>
    /// General header for reply
    /// </summary>
    [XmlInclude(typeof(Result))]
    public class Result
    {
        /// <summary>
        /// Result code
        /// </summary>
        [XmlAttribute]
        public ResultCode code;

        /// <summary>
        /// Optional descrition in cases of errors
        /// </summary>
        [XmlAttribute]
        public string description;

        /// <summary>
        /// ctor
        /// </summary>
        public Result() { }

        /// <summary>
        /// ctor
        /// </summary>
        public Result(ResultCode code)
        {
            this.code = code;
        }

        /// <summary>
        /// ctor
        /// </summary>
        public Result(ResultCode code, string description)
        {
            this.code = code;
            this.description = description;
        }
    }

    /// <summary>
    /// General Reply
    /// </summary>
    [XmlInclude(typeof(Reply))]
    public class Reply
    {
        /// <summary>
        /// arbitrary Type that depends on the CommandType
        /// </summary>
        public object data;

        /// <summary>
        /// Result. Always exists.
        /// </summary>
        public Result result = new Result();
    }

    /// <summary>
    /// Used by the AssemblyList message, represents specific assembly
    /// </summary>
    [XmlInclude(typeof(AssemblyDetails))]
    public class AssemblyDetails : IComparable<AssemblyDetails>
    {
        /// <summary>
        /// Assembly name.
        /// </summary>
        [XmlAttribute]
        public string name;

        /// <summary>
        /// Assembly Version.
        /// </summary>
        [XmlAttribute]
        public string version;

        /// <summary>
        /// Assembly full path.
        /// </summary>
        [XmlAttribute]
        public string path;
        /// <summary>
        /// ctor
        /// </summary>
        public AssemblyDetails() { }

        #region IComparable<AssemblyDetails> Members

        /// <summary>
        /// compare two AssemblyDetails struct
        /// </summary>
        public int CompareTo(AssemblyDetails other)
        {
            // Orders by name alone with a culture-sensitive comparison; a null name throws.
            return name.CompareTo(other.name);
        }

        #endregion
    }

    /// <summary>
    /// Represents an Assembly reply data.
    /// </summary>
    [XmlInclude(typeof(AssemblyBasicProperties))]
    public class AssemblyBasicProperties
    {
        /// <summary>
        /// Assembly name.
        /// </summary>
        public string name;

        /// <summary>
        /// Assembly Full name (internal use only).
        /// </summary>
        public string fullName;

        /// <summary>
        /// Assembly Hash Code (internal use only).
        /// </summary>
        public int hashCode;

        /// <summary>
        /// Does assembly executes in Gui Thread or not.
        /// </summary>
        public bool isGuiThreadExecution;

        /// <summary>
        /// ctor
        /// </summary>
        public AssemblyBasicProperties() { }

        /// <summary>
        /// ctor
        /// </summary>
        public AssemblyBasicProperties(AssemblyName assemblyName, bool isGuiThreadExecution)
        {
            name = assemblyName.Name;
            fullName = assemblyName.FullName;
            // The hash is taken from the short name only, so two versions of one assembly share a
            // hash code.
            hashCode = DotNetUtils.GetHashCode(name);
            this.isGuiThreadExecution = isGuiThreadExecution;
        }
    }

    /// <summary>
    /// Represents an Assembly reply data.
    /// </summary>
    [XmlInclude(typeof(AssemblyProperties))]
    public class AssemblyProperties
    {
        /// <summary>
        /// Assembly Culture.
        /// </summary>
        public string culture;

        /// <summary>
        /// Assembly Description.
        /// </summary>
        public string description;

        /// <summary>
        /// Assembly Identity.
        /// </summary>
        public string identity;

        /// <summary>
        /// Assembly Path.
        /// </summary>
        public string path;

        /// <summary>
        /// CLR Version used for Assembly compilation.
        /// </summary>
        public string runtimeVersion;

        /// <summary>
        /// Is Assembly Strong Name.
        /// </summary>
        public bool strongName;

        /// <summary>
        /// Assembly Version.
        /// </summary>
        public string version;

        /// <summary>
        /// ctor
        /// </summary>
        public AssemblyProperties() { }
    
    }

    /// <summary>
    /// Represents a .NET element Info. Used as part of the Element-List data.
    /// </summary>
    [XmlInclude(typeof(ElementInfo))]
    public class ElementInfo
    {
        /// <summary>
        /// Element name.
        /// </summary>
        [XmlAttribute]
        public string name;

        /// <summary>
        /// Element type.
        /// </summary>
        [XmlAttribute]
        public ElementTypes elementType;

        /// <summary>
        /// Is Element of enum type
        /// </summary>
        [XmlAttribute]
        public bool isEnum;

        /// <summary>
        /// Is Element a field of enum type
        /// </summary>
        [XmlAttribute]
        public bool isEnumItem;

        /// <summary>
        /// Is Element of Interface type
        /// </summary>
        [XmlAttribute]
        public bool isInterface;

        /// <summary>
        /// Is Element of Value type
        /// </summary>
        [XmlAttribute]
        public bool isValueType;

        /// <summary>
        /// Used for Serialization, shouldn't be called by the user.
        /// </summary>
        [XmlIgnore]
        public bool isEnumSpecified
        {
            get { return this.isEnum; }
            set {} 
        }

        /// <summary>
        /// Used for Serialization, shouldn't be called by the user.
        /// </summary>
        [XmlIgnore]
        public bool isEnumItemSpecified
        {
            get { return this.isEnumItem; }
            set { }
        }

        /// <summary>
        /// Used for Serialization, shouldn't be called by the user.
        /// </summary>
        [XmlIgnore]
        public bool isInterfaceSpecified
        {
            get { return this.isInterface; }
            set { }
        }

        /// <summary>
        /// Used for Serialization, shouldn't be called by the user.
        /// </summary>
        [XmlIgnore]
        public bool isValueTypeSpecified
        {
            get { return this.isValueType; }
            set { }
        }

        /// <summary>
        /// ctor
        /// </summary>
        public ElementInfo()
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        public ElementInfo(string name, ElementTypes elementType)
        {
            this.name = name;
            this.elementType = elementType;
        }

        /// <summary>
        /// ctor
        /// </summary>
        public ElementInfo(MemberInfo m)
        {
            this.name = m.Name;
            // Relies on ElementTypes sharing its numeric values with MemberTypes.
            this.elementType = (ElementTypes)m.MemberType;
            if (m.MemberType == MemberTypes.TypeInfo || m.MemberType == MemberTypes.NestedType)
            {
                this.isValueType = ((Type)m).IsValueType;
                this.isEnum = ((Type)m).IsEnum;
                this.isInterface = ((Type)m).IsInterface;
            }
            else if (m.MemberType == MemberTypes.Field && m.ReflectedType.IsEnum)
            {
                this.isEnumItem = true;
            }
        }
    }

    /// <summary>
    /// Represents a .NET element detailed Info. Used as part of the ElementInfo data.
    /// </summary>
    [XmlInclude(typeof(ElementDetailedInfo))]
    public class ElementDetailedInfo : ElementInfo
    {
        /// <summary>
        /// Reflected type full name.
        /// </summary>
        [XmlAttribute]
        public string fullTypeName;

        /// <summary>
        /// Is .NET element static.
        /// </summary>
        [XmlAttribute]
        public bool isStatic;
 
        /// <summary>
        /// Is .NET element array.
        /// </summary>
        [XmlAttribute]
        public bool isArray;
        
        /// <summary>
        /// Is .NET element rank for array.
        /// </summary>
        [XmlAttribute]
        public int rank;
        
        /// <summary>
        /// Does .NET element has indexer.
        /// </summary>
        [XmlAttribute]
        public bool hasIndexer;

        /// <summary>
        /// Does .NET element can be read.
        /// </summary>
        [XmlAttribute]
        public bool canRead;
 
        /// <summary>
        /// Does .NET element can be written.
        /// </summary>
        [XmlAttribute]
        public bool canWrite;
         
        /// <summary>
        /// Does .NET element is read only.
        /// </summary>
        [XmlAttribute]
        public bool isReadOnly;

        /// <summary>
        /// Does .NET element is abstract.
        /// </summary>
        [XmlAttribute]
        public bool isAbstract;

        /// <summary>
        /// Is .NET element a ref.
        /// </summary>
        [XmlAttribute]
        public bool byRef;


        /// <summary>
        /// A hash code of the ELementInfo.
        /// </summary>
        [XmlAttribute]
        public int hashCode = int.MaxValue;

        /// <summary>
        /// A hash code of the Assembly including the ELementInfo.
        /// </summary>
        [XmlAttribute]
        public int assemblyHashCode = int.MaxValue;

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool isStaticSpecified
        {
            get { return this.isStatic; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool isArraySpecified
        {
            get { return this.isArray; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool rankSpecified
        {
            // Zero means not an array, so rank is written only for arrays.
            get { return this.rank != 0; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool hasIndexerSpecified
        {
            get { return this.hasIndexer; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool canReadSpecified
        {
            // canRead and canWrite are written only for properties, even when false, unlike the
            // other flags.
            get { return elementType == ElementTypes.Property; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool canWriteSpecified
        {
            get { return elementType == ElementTypes.Property; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool isReadOnlySpecified
        {
            get { return this.isReadOnly; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool isAbstractSpecified
        {
            get { return this.isAbstract;}
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool byRefSpecified
        {
            get { return this.byRef; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool hashCodeSpecified
        {
            get { return hashCode != int.MaxValue; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool assemblyHashCodeSpecified
        {
            get { return assemblyHashCode != int.MaxValue; }
            set { }
        }

        /// <summary>
        /// ctor
        /// </summary>
        public ElementDetailedInfo()
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        public ElementDetailedInfo(string name, ElementTypes elementType, string fullTypeName)
            : base(name, elementType)
        {
            this.fullTypeName = fullTypeName;
        }

      
        /// <summary>
        /// ctor
        /// </summary>
        public ElementDetailedInfo(MemberInfo m)
            :base(m)
        {
            
            switch (m.MemberType)
            {
                case MemberTypes.Event: {
                    // set Event properties
                    this.isStatic = Utils.isMemeberStatic(m);
                } 
                break;
                
                case MemberTypes.Field: {
                    // set Field properties
                    FieldInfo fieldInfo = (FieldInfo)m;
                    this.fullTypeName = fieldInfo.FieldType.FullName;
                    // Const (literal) fields count as read-only along with readonly ones.
                    this.isReadOnly = fieldInfo.IsInitOnly || fieldInfo.IsLiteral;
                    this.isStatic = fieldInfo.IsStatic;
                    this.hashCode = DotNetUtils.GetHashCode(fieldInfo);
                }
                break;

                case MemberTypes.Constructor: {
                    // set Constructor properties
                    ConstructorInfo ci = (ConstructorInfo)m;
                    this.fullTypeName = ci.ReflectedType.FullName;
                    this.isStatic = ci.IsStatic;
                    this.isAbstract = ci.IsAbstract;
                    this.hashCode = DotNetUtils.GetHashCode(ci);
                }
                break;
                case MemberTypes.Method: {
                    // set Method properties
                    MethodInfo methodInfo = (MethodInfo)m;
                    // A method reports its return type here, not its declaring type as
                    // constructors do.
                    this.fullTypeName = methodInfo.ReturnParameter.ParameterType.FullName;
                    this.isStatic = methodInfo.IsStatic;
                    this.isAbstract = methodInfo.IsAbstract;
                    this.hashCode = DotNetUtils.GetHashCode(methodInfo);
                }
                break;
                
                case MemberTypes.Property: {
                    // set Property properties
                    PropertyInfo propertyInfo = (PropertyInfo)m;
                    this.fullTypeName = propertyInfo.PropertyType.FullName;
                    // Accessors must be public; a property with only a non-public setter reports
                    // canWrite false.
                    this.canRead = propertyInfo.CanRead && (propertyInfo.GetGetMethod(false) != null);
                    this.canWrite = propertyInfo.CanWrite && (propertyInfo.GetSetMethod(false) != null);
                    this.isStatic = Utils.isMemeberStatic(m);
                    this.hashCode = DotNetUtils.GetHashCode(propertyInfo);
                }
                break;

                case MemberTypes.TypeInfo:
                case MemberTypes.NestedType: {
                    // set Type properties
                    Type t = (Type)m;
                    this.fullTypeName = t.FullName;
                    this.byRef = t.IsByRef;
                    this.isArray = t.IsArray;
                    if (this.isArray)
                        this.rank = t.GetArrayRank();
                    this.isAbstract = t.IsAbstract;
                    // C# static classes compile as abstract and sealed, which is how static is
                    // detected for types.
                    if (this.isAbstract && t.IsSealed)
                        this.isStatic = true;
                    this.hasIndexer = Utils.HasIndexer(t);
                    // Types carry the hash of their assembly's short name instead of a hash of
                    // their own.
                    this.assemblyHashCode = DotNetUtils.GetHashCode(m.Module.Assembly.GetName().Name);
                }
                break;
            }
        }
    }
    /// <summary>
    /// Represents a .NET RetVal information.
    /// </summary>
    [XmlInclude(typeof(RetVal))]
    public class RetVal
    {
        /// <summary>
        /// Display type name.
        /// </summary>
        [XmlAttribute]
        public string displayTypeName;

        /// <summary>
        /// ctor
        /// </summary>
        public RetVal() { }

        /// <summary>
        /// ctor
        /// </summary>
        public RetVal(Type retType)
        {
            displayTypeName = Utils.FullName2DisplayName(retType.FullName);
        }
    }

    /// <summary>
    /// Represents a .NET function parameter.
    /// </summary>
    [XmlInclude(typeof(Parameter))]
    public class Parameter
    {
        /// <summary>
        /// Parameter name.
        /// </summary>
        [XmlAttribute]
        public string name;

        /// <summary>
        /// Display type name.
        /// </summary>
        [XmlAttribute]
        public string displayTypeName;

        /// <summary>
        /// Is parameter out parameter.
        /// </summary>
         [XmlAttribute]
        public bool isOut;

        /// <summary>
         /// Is parameter byref parameter.
         /// </summary>
         [XmlAttribute]
        public bool isByRef;

        /// <summary>
         /// Is parameter params parameter.
         /// </summary>
         [XmlAttribute]
        public bool isParams;

        /// <summary>
         /// Used for Serialization.
         /// </summary>
         [XmlIgnore]
         public bool isOutSpecified
         {
             get { return this.isOut; }
             set { }
         }

         /// <summary>
         /// Used for Serialization.
         /// </summary>
         [XmlIgnore]
         public bool isByRefSpecified
         {
             get { return this.isByRef; }
             set { }
         }

         /// <summary>
         /// Used for Serialization.
         /// </summary>
         [XmlIgnore]
         public bool isParamsSpecified
         {
             get { return this.isParams; }
             set { }
         }

        /// <summary>
         /// ctor
         /// </summary>
        public Parameter() { }

        /// <summary>
        /// ctor
        /// </summary>
        public Parameter(ParameterInfo param, bool isLast)
        {
            name = param.Name;
            displayTypeName = Utils.FullName2DisplayName(param.ParameterType.FullName);
            // An out parameter is also by-ref, so isByRef is set only for plain ref parameters to
            // keep the two exclusive.
            isOut = (param.Attributes & ParameterAttributes.Out) != 0;
            if (!isOut)
                isByRef = param.ParameterType.IsByRef;
            // Only the last parameter can be a params array, so the check is skipped for the
            // others.
            if (isLast)
                isParams = DotNetUtils.IsParams(param);
        }
    }

    /// <summary>
    /// Represents a .NET function signature.
    /// </summary>
    [XmlInclude(typeof(Signature))]
    public class Signature
    {
        /// <summary>
        /// Name
        /// </summary>
        [XmlAttribute]
        public string name;

        /// <summary>
        /// ParameterInfo[]
        /// </summary>
        public List<Parameter> Parameters;

        /// <summary>
        /// retval
        /// </summary>
        public RetVal Retval;

        /// <summary>
        /// DeclaringType
        /// </summary>
        public string DeclaringType;

        /// <summary>
        /// Desciption
        /// </summary>
        public string Desciption;

        /// <summary>
        /// for serialization purpose
        /// </summary>
        public Signature() { }

        /// <summary>
        /// ctor
        /// </summary>
        public Signature(string name, ParameterInfo[] parameters, RetVal retval, string declaringType)
        {
            this.name = name;
            Parameters = new List<Parameter>();
            if (parameters != null)
                addParameters(parameters);
            Retval = retval;
            DeclaringType = declaringType;
        }

        internal void addParameters(ParameterInfo[] parameters)
        {
            // The last index is passed on so only that Parameter checks for params; an empty array
            // adds nothing.
            for (int i = 0, l = parameters.Length; i < l; i++)
            {
                Parameters.Add(new Parameter(parameters[i], i == l-1));
            }
        }
    }

    /// <summary>
    /// Represents a .NET BrowsableData object information.
    /// </summary>
    [XmlInclude(typeof(BrowsableData))]
    public class BrowsableData
    {
        /// <summary>
        /// object Categories
        /// </summary>
        public List<Category> CategoriesList;

        /// <summary>
        /// object BrowsableProperties
        /// </summary>
        public List<BrowsableProperty> BrowsablePropertiesList;

        /// <summary>
        /// ctor
        /// </summary>
        public BrowsableData() { }
    }

    /// <summary>
    /// Represents a .NET category used in BrowsableData information.
    /// </summary>
    [XmlInclude(typeof(Category))]
    public class Category
    {
        /// <summary>
        /// category name.
        /// </summary>
        [XmlAttribute]
        public string name;

        ///  not serializable members

        /// <summary>
        /// category name.
        /// </summary>
        internal int idx;

        /// <summary>
        ///  Count.
        /// </summary>
        internal int Count { get { return propertyList.Count; } set { } }

        private List<BrowsableProperty> propertyList = new	List<BrowsableProperty>();

        /// <summary>
        /// ctor
        /// </summary>
        public Category() { }

        /// <summary>
        /// ctor
        /// </summary>
        public Category(string categoryName)
        {
            name = categoryName;
        }

        internal void Add(BrowsableProperty p)
        {
            propertyList.Add(p);

        }

        /// <summary>
        /// Sorts by name, then stamps each property with the category index and its position; run
        /// after idx is set and after all Add calls, or the stamps are stale.
        /// </summary>
        internal void SortProperties()
        {
            propertyList.Sort(Utils.CompareByName);
            for (int i = 0; i < propertyList.Count; i++)
            {
                propertyList[i].categoryIdx = idx;
                propertyList[i].indexInCategory = i;
            }
        }
    }

    /// <summary>
    /// Represents a .NET browsable property used in BrowsableData information.
    /// </summary>
    [XmlInclude(typeof(BrowsableProperty))]
    public class BrowsableProperty
    {
        /// <summary>
        /// property diaplay name.
        /// </summary>
        [XmlAttribute]
        public string displayName;

        /// <summary>
        /// property id.
        /// </summary>
        [XmlAttribute]
        public int id;

        /// <summary>
        /// property description.
        /// </summary>
        [XmlAttribute]
        public string description;

        /// <summary>
        /// property category.
        /// </summary>
        [XmlAttribute]
        public string category;

        /// <summary>
        /// property category.
        /// </summary>
        [XmlAttribute]
        public int categoryIdx;

        /// <summary>
        /// property category idx.
        /// </summary>
        [XmlAttribute]
        public int indexInCategory;

        /// <summary>
        /// property name.
        /// </summary>
        [XmlAttribute]
        public string name;

        /// <summary>
        /// property type name.
        /// </summary>
        [XmlAttribute]
        public string typeName;

        /// <summary>
        /// property magic type char.
        /// </summary>
        [XmlAttribute]
        public char storageAttr;

        /// <summary>
        /// property display picture.
        /// </summary>
        [XmlAttribute]
        public string picture;

        /// <summary>
        /// property default value.
        /// </summary>
        [XmlAttribute]
        public string defaultValue;

        /// <summary>
        /// property is read only.
        /// </summary>
        [XmlAttribute]
        public bool isReadOnly;

        /// <summary>
        /// property is enum type.
        /// </summary>
        [XmlAttribute]
        public bool isEnum;

        /// <summary>
        /// property options count.
        /// </summary>
        [XmlAttribute]
        public int optionsCount;

        /// <summary>
        /// property enum names, comma seperated.
        /// </summary>
        [XmlAttribute]
        public string enumNames;

        /// <summary>
        /// property enum values, comma seperated.
        /// </summary>
        [XmlAttribute]
        public string enumValues;

        /// <summary>
        /// property hash code.
        /// </summary>
        [XmlAttribute]
        public int hashCode;

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool isReadOnlySpecified
        {
            get { return this.isReadOnly;}
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool isEnumSpecified
        {
            get { return this.isEnum; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool optionsCountSpecified
        {
            get { return this.isEnum; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool enumNamesSpecified
        {
            get { return this.isEnum; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool enumValuesSpecified
        {
            get { return this.isEnum; }
            set { }
        }


        /// <summary>
        /// ctor
        /// </summary>
        public BrowsableProperty() { }

        /// <summary>
        /// Looks the property up on the component type; when overloads such as indexers make the
        /// name ambiguous, the first public instance match is used.
        /// </summary>
        private static PropertyInfo getProperty(PropertyDescriptor prop)
        {
            PropertyInfo prp = null;
            try
            {
                prp = prop.ComponentType.GetProperty(prop.Name);
            }
            catch (AmbiguousMatchException)
            {
                MemberInfo[] mbis = DotNetUtils.GetPotentialMemeberInfos(prop.ComponentType, prop.Name, BindingFlags.Instance |
                                                BindingFlags.Public, true);
                prp = (PropertyInfo)mbis[0];
            }
            return prp;
        }

        /// <summary>
        /// ctor
        /// </summary>
        public BrowsableProperty(PropertyDescriptor prop, object instance)
        {
            PropertyInfo prp = getProperty(prop);
            // A property without a setter is reported read-only even if the descriptor allows
            // editing.
            if (!prp.CanWrite)
                isReadOnly = true;
            displayName = prop.DisplayName;
            description = prop.Description;
            // The type name is appended to the description, with '+' of nested types shown as '.';
            // for example System.Environment+SpecialFolder becomes
            // System.Environment.SpecialFolder.
            description += Environment.NewLine + "(" + prp.PropertyType.FullName.Replace('+', '.') + ") ";
            category = prop.Category;
            name = prop.Name;
            // The id is derived from the name hash, so properties of the same name get the same
            // id.
            id = Utils.GetPropertyId(DotNetUtils.GetHashCode(name));
            Type type = prop.PropertyType;
            typeName = type.FullName;
            storageAttr = MagicType.getMagicStorage(type);
            picture = MagicType.getPicture(type);
            isEnum = type.IsEnum;
            // The current value on the instance becomes the default; for enums it is replaced by
            // its integer form below.
            object value = prop.GetValue(instance);
            if (value != null)
                defaultValue = value.ToString();
            if (isEnum)
                setEnumsData(type, value);
            hashCode = DotNetUtils.GetHashCode(prp);
        }

        /// <summary>
        /// Builds matching comma-separated lists of enum values and names in ascending value order,
        /// keeping the first name for each value; e.g. values {2:B, 0:A, 2:C} give "0,2" and "A,B".
        /// </summary>
        private void setEnumsData(Type type, object val)
        {
            Dictionary<int, string> optionsDic = new Dictionary<int, string>();
            Array names = Enum.GetNames(type);
            Array enumValues = Enum.GetValues(type);
            for (int i = 0; i < enumValues.Length; i++)
            {
                // The unboxing cast needs an enum whose underlying type is int; other underlying
                // types throw here.
                int value = (int)enumValues.GetValue(i); 
                if (!optionsDic.ContainsKey(value))
                    optionsDic.Add(value, (string)names.GetValue(i));
            }
            List<int> keys = new List<int>(optionsDic.Keys);
            keys.Sort();
            StringBuilder enumValueString = new StringBuilder();
            StringBuilder enumNameString = new StringBuilder();
            string name;
            for (int i = 0; i < keys.Count; i++)
            {
                enumValueString.Append(keys[i]);
                optionsDic.TryGetValue(keys[i], out name); 
                enumNameString.Append(name);
                if (i < keys.Count - 1)
                {
                    enumValueString.Append(',');
                    enumNameString.Append(',');
                }
            }

            // The count is of the entries in the lists; aliases are left out.
            optionsCount = keys.Count;
            enumNames = enumNameString.ToString();
            this.enumValues = enumValueString.ToString();
            // Without an instance there is no value, and no default is given.
            if (val != null)
            {
                int v = (int)val;
                defaultValue = v.ToString();
            }
            
        }
    }

    /// <summary>
    /// Supplied in AssemblyCompile response.
    /// </summary>
    [XmlInclude(typeof(BrowsableProperty))]
    public class CompiledAssembyProperties
    {
        /// <summary>
        /// isGuiThreadExecution.
        /// </summary>
        public bool isGuiThreadExecution;
        
        /// <summary>
        /// assembly.
        /// </summary>
        public string assembly;
        
        /// <summary>
        /// success.
        /// </summary>
        internal bool success = true;
        
        /// <summary>
        /// referencedAssemblies.
        /// </summary>
        public List<Int32> referencedAssemblies = new List<int>();
        
        /// <summary>
        /// compileErrors.
        /// </summary>
        public List<string> compileErrors = new List<string>();
        
        /// <summary>
        /// compileWarnings.
        /// </summary>
        public List<string> compileWarnings = new List<string>();
    }

    /// <summary>
    /// Store a MagicType description.
    /// </summary>
    public class MagicTypeDesciption
    {
        /// <summary>
        /// Storage type.
        /// </summary>
        public StorageAttr storageAttr;
        
        /// <summary>
        /// ByRef flag
        /// </summary>
        public bool byRef;

        /// <summary>
        /// Storage type in case of array
        /// </summary>
        public StorageAttr cellStorageAttr;
            
        /// <summary>
        /// Rank type in case of array
        /// </summary>
        public int rank;

        /// <summary>
        /// .NET Type Name
        /// </summary>
        public string DotNetTypeName;

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool byRefSpecified
        {
            get { return this.byRef; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool cellStorageAttrSpecified
        {
            get { return rank > 0; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool rankSpecified
        {
            get { return rank > 0; }
            set { }
        }

        /// <summary>
        /// Used for Serialization.
        /// </summary>
        [XmlIgnore]
        public bool DotNetTypeNameSpecified
        {
            get { return !string.IsNullOrEmpty(DotNetTypeName); }
            set { }
        }

        /// <summary>
        /// ctor
        /// </summary>
        public MagicTypeDesciption() { }

        internal MagicTypeDesciption(MagicType mt)
        {
            storageAttr = mt.StorageAttr;
            byRef = mt.byRef;
            if (mt is VectorType)
            {
                VectorType vt = (VectorType)mt;
                rank = vt.rank;
                cellStorageAttr = vt.cellType.StorageAttr;
                if (vt.cellType is DotNetType)
                    DotNetTypeName = ((DotNetType)vt.cellType).type.FullName;
            }
            else if (mt is DotNetType)
            {
                DotNetTypeName = ((DotNetType)mt).type.FullName;
            }
        }
    }

    /// <summary>
    /// Description of parameters.
    /// </summary>
    public class ParametersSiganture
    {
        /// <summary>
        /// parameters.
        /// </summary>
        public List<MagicTypeDesciption> list;

    }
          
}
