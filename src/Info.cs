namespace SeldaNex
{
    /// <summary>
    /// Represtnts a resource and its level in the dependencies tree.
    /// </summary>
    class Info
    {
        /// <summary>
        /// Pairs a resource name with its depth, counted from the starting assembly at level zero.
        /// </summary>
        public Info(string name, int level)
        {
            this.name = name;
            this.level = level;
        }

        /// <summary>
        /// The name of the resoruce.
        /// </summary>
        public string name;

        /// <summary>
        /// The resource's level.
        /// </summary>
        public int level;
    }
}
