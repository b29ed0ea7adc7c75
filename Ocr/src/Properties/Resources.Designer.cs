namespace Ocr.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute( "System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0" )]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Used by strongly-typed resource editors." )]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute( global::System.ComponentModel.EditorBrowsableState.Advanced )]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if( ( resourceMan == null ) )
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager( "Ocr.Properties.Resources", typeof( Resources ).Assembly );
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute( global::System.ComponentModel.EditorBrowsableState.Advanced )]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static byte[] FullyConnected_Exponent
        {
            get
            {
                object obj = ResourceManager.GetObject( "FullyConnected_Exponent", resourceCulture );
                return ( ( byte[] ) ( obj ) );
            }
        }

        internal static string NeighborTable
        {
            get
            {
                return ResourceManager.GetString( "NeighborTable", resourceCulture );
            }
        }

        internal static byte[] weights_bin
        {
            get
            {
                object obj = ResourceManager.GetObject( "weights_bin", resourceCulture );
                return ( ( byte[] ) ( obj ) );
            }
        }
    }
}
