namespace RegIcon.Properties
{
    /// <summary>
    /// The descriptions of the registered file types, from Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static readonly System.Resources.ResourceManager resourceMan =
            new System.Resources.ResourceManager("RegIcon.Properties.Resources", typeof(Resources).Assembly);

        internal static string ext_vv { get { return resourceMan.GetString("ext_vv"); } }
        internal static string ext_vvcrd { get { return resourceMan.GetString("ext_vvcrd"); } }
        internal static string ext_vvfrm { get { return resourceMan.GetString("ext_vvfrm"); } }
        internal static string ext_vvscm { get { return resourceMan.GetString("ext_vvscm"); } }
        internal static string ext_vvtmp { get { return resourceMan.GetString("ext_vvtmp"); } }
        internal static string ext_vvskn { get { return resourceMan.GetString("ext_vvskn"); } }
    }
}
