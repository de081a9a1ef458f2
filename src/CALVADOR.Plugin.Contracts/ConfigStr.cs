namespace CALVADOR.Plugin.Contracts
{
    /// <summary>
    /// 元素上色配置项名称
    /// </summary>
    public static class ConfigStr
    {
        /// <summary>
        /// These are constants, so callers compile the values in. Changing a value means rebuilding
        /// the callers.
        /// </summary>
        public const string COLORING = "COLORING";
        public const string Location = "Location";
        public const string COLOR = "COLOR";
    }
}
