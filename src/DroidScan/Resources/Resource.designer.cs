#pragma warning disable 1591

namespace ObvoFen {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        public static void UpdateIdValues() {
            global::ZXing.Mobile.Resource.Id.contentFrame = global::ObvoFen.Resource.Id.contentFrame;
            global::ZXing.Mobile.Resource.Layout.zxingscanneractivitylayout = global::ObvoFen.Resource.Layout.zxingscanneractivitylayout;
            global::ZXing.Mobile.Resource.Layout.zxingscannerfragmentlayout = global::ObvoFen.Resource.Layout.zxingscannerfragmentlayout;
        }
        public partial class Attribute {
            static Attribute() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Attribute() {
            }
        }
        
        public partial class Drawable {
            // aapt resource value: 0x7f020000
            public const int Icon = 2130837504;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Drawable() {
            }
        }
        
        public partial class Id {
            // aapt resource value: 0x7f050003
            public const int AutoFocusCheckBox = 2131034115;
            
            // aapt resource value: 0x7f050000
            public const int ConnectButton = 2131034112;
            
            // aapt resource value: 0x7f050002
            public const int ContinuousScanButton = 2131034114;
            
            // aapt resource value: 0x7f050004
            public const int DownloadButton = 2131034116;
            
            // aapt resource value: 0x7f050005
            public const int PremiumButton = 2131034117;
            
            // aapt resource value: 0x7f050001
            public const int buttonScan = 2131034113;
            
            // aapt resource value: 0x7f05000b
            public const int buttonZxingFlash = 2131034123;
            
            // aapt resource value: 0x7f05000c
            public const int contentFrame = 2131034124;
            
            // aapt resource value: 0x7f050007
            public const int linearLayout1 = 2131034119;
            
            // aapt resource value: 0x7f050009
            public const int linearLayout2 = 2131034121;
            
            // aapt resource value: 0x7f050006
            public const int textView1 = 2131034118;
            
            // aapt resource value: 0x7f050008
            public const int textView2 = 2131034120;
            
            // aapt resource value: 0x7f05000a
            public const int textView3 = 2131034122;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Id() {
            }
        }
        
        public partial class Layout {
            // aapt resource value: 0x7f030000
            public const int Main = 2130903040;
            
            // aapt resource value: 0x7f030001
            public const int ZxingOverlay = 2130903041;
            
            // aapt resource value: 0x7f030002
            public const int zxingscanneractivitylayout = 2130903042;
            
            // aapt resource value: 0x7f030003
            public const int zxingscannerfragmentlayout = 2130903043;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Layout() {
            }
        }
        
        public partial class String {
            // aapt resource value: 0x7f040001
            public const int ApplicationName = 2130968577;
            
            // aapt resource value: 0x7f040002
            public const int DeveloperIntro = 2130968578;
            
            // aapt resource value: 0x7f040000
            public const int Hello = 2130968576;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private String() {
            }
        }
    }
}
#pragma warning restore 1591
