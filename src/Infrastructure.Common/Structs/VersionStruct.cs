namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// The four parts of an assembly version.
    /// </summary>
    public struct VersionStruct
    {
        public int _Major { get; set; }
        public int _Minor { get; set; }
        public int _Build { get; set; }
        public int _Revision { get; set; }
    }
}
