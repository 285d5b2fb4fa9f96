namespace VELTEVEX.Connect.Annotations
{
    /// <summary>
    /// The numbers are fixed so stored or compared values keep their meaning if members are
    /// reordered.
    /// </summary>
    public enum AssertionConditionType
    {
        IS_TRUE = 0, // Indicates that the marked parameter should be evaluated to true
        IS_FALSE = 1, // Indicates that the marked parameter should be evaluated to false
        IS_NULL = 2, // Indicates that the marked parameter should be evaluated to null value
        IS_NOT_NULL = 3, // Indicates that the marked parameter should be evaluated to not null value
    }

    // For properties / fields: Evaluates the whole collection access type (using flags)
    // For methods: Evaluates the result of enumerator method (single value)
    [System.Flags]
    public enum CollectionAccessType
    {
        None = 0, // Method does not use or modify content of the collection
        Read = 1, // Method only reads content of the collection but does not modify it
        ModifyExistingContent = 2, // Method can change content of the collection but does not add new elements
        /// <summary>
        /// Holds bits 2 and 4 (value 6), so a test for ModifyExistingContent is also true for
        /// UpdatedContent.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4 // Method can add new elements to the collection
    }

    [System.Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Access, Assign and InstantiatedWithFixedConstructorSignature combined give 1 | 2 | 4 =
        /// 7; InstantiatedNoFixedConstructorSignature (8) is not included.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1, // Only entity marked with attribute considered used
        Assign = 2, // Indicates implicit assignment to a member
        InstantiatedWithFixedConstructorSignature = 4, // Indicates implicit instantiation of a type with fixed constructor signature(i.e. attribute constructor, virtual constructor)
        InstantiatedNoFixedConstructorSignature = 8, // Indicates implicit instantiation of a type
    }

    /// <summary>
    /// Specify what is considered to be used implicitly when marked with <see cref="ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature"/> or <see cref="ImplicitUseKindFlags.InstantiatedNoFixedConstructorSignature"/>
    /// </summary>
    [System.Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Equal to Itself (1), so Default and Itself cannot be told apart at run time.
        /// </summary>
        Default = Itself,
        Itself = 1,
        Members = 2, // Members of entity marked with attribute are considered used
        /// <summary>
        /// Value 3, the two lower bits together.
        /// </summary>
        WithMembers = Itself | Members // Entity marked with attribute and all its members considered used
    }
}
