namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// 插件常量
    /// </summary>
    public static class Notification
    {
        public const string ErrorMessage = "commandData 不能为空";

        public const string Config = "Config";

        public const string ParamName = "CADTextConversion";

        public const string Param = "Param";

        public const string SampleType = "IsSingle";

        public const string IsSameType = "IsSameType";

        public const string IsSameFamily = "IsSameFamily";
    }
}
