namespace CALVADOR.Plugin.Common.Converter
{
    public static class DataConverter
    {
        public static int ToInt32(string text) => int.TryParse(text, out var value) ? value : 0;

        public static bool ToBoolean(string text) => bool.TryParse(text, out var value) && value;
    }
}
