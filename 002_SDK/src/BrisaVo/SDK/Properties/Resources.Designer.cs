namespace BrisaVo.SDK.Properties
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BrisaVo.SDK.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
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
    

        internal static string ErrorOpenCom1
        {
            get
            {
                return ResourceManager.GetString("ErrorOpenCom1", resourceCulture);
            }
        }

        internal static string ErrorOpenCom2
        {
            get
            {
                return ResourceManager.GetString("ErrorOpenCom2", resourceCulture);
            }
        }

        internal static string ErrorPacketResponse
        {
            get
            {
                return ResourceManager.GetString("ErrorPacketResponse", resourceCulture);
            }
        }

        internal static string ErrorTransform3
        {
            get
            {
                return ResourceManager.GetString("ErrorTransform3", resourceCulture);
            }
        }

        internal static string MessageDifferentSoftVersion
        {
            get
            {
                return ResourceManager.GetString("MessageDifferentSoftVersion", resourceCulture);
            }
        }
    }
}
