namespace PersonRegist.Properties
{
    using System.Resources;

    /// <summary>
    /// Resources.resx の文字列
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceMan = new ResourceManager("PersonRegist.Properties.Resources", typeof(Resources).Assembly);

        internal static string STR_03_001 { get { return resourceMan.GetString("STR_03_001"); } }
        internal static string STR_03_013 { get { return resourceMan.GetString("STR_03_013"); } }
        internal static string STR_03_014 { get { return resourceMan.GetString("STR_03_014"); } }
        internal static string STR_03_015 { get { return resourceMan.GetString("STR_03_015"); } }
        internal static string STR_03_024 { get { return resourceMan.GetString("STR_03_024"); } }
        internal static string STR_03_044 { get { return resourceMan.GetString("STR_03_044"); } }
        internal static string STR_03_045 { get { return resourceMan.GetString("STR_03_045"); } }
        internal static string STR_03_046 { get { return resourceMan.GetString("STR_03_046"); } }
        internal static string STR_03_047 { get { return resourceMan.GetString("STR_03_047"); } }
        internal static string STR_03_048 { get { return resourceMan.GetString("STR_03_048"); } }
    }
}
