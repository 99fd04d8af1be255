namespace RoomReservationSystemForAccess.Properties
{
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RoomReservationSystemForAccess.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CONST_CONNECTION_STRING {
            get {
                return ResourceManager.GetString("CONST_CONNECTION_STRING", resourceCulture);
            }
        }
        
        internal static string CONST_CROOM_DB {
            get {
                return ResourceManager.GetString("CONST_CROOM_DB", resourceCulture);
            }
        }
        
        internal static string CONST_DATASOURCE {
            get {
                return ResourceManager.GetString("CONST_DATASOURCE", resourceCulture);
            }
        }
        
        internal static string CONST_INITIAL_CATALOG {
            get {
                return ResourceManager.GetString("CONST_INITIAL_CATALOG", resourceCulture);
            }
        }
        
        internal static string CONST_PROVIDER {
            get {
                return ResourceManager.GetString("CONST_PROVIDER", resourceCulture);
            }
        }
        
        internal static string CONST_TBL_COMPANY {
            get {
                return ResourceManager.GetString("CONST_TBL_COMPANY", resourceCulture);
            }
        }
        
        internal static string CONST_TBL_MEMBER {
            get {
                return ResourceManager.GetString("CONST_TBL_MEMBER", resourceCulture);
            }
        }
        
        internal static string CONST_TBL_RESERVATION_LIST {
            get {
                return ResourceManager.GetString("CONST_TBL_RESERVATION_LIST", resourceCulture);
            }
        }
        
        internal static string CONST_TBL_ROOM {
            get {
                return ResourceManager.GetString("CONST_TBL_ROOM", resourceCulture);
            }
        }
    }
}
