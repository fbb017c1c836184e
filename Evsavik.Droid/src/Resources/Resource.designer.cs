#pragma warning disable 1591

// The ids of the head's own resources (Resources/drawable, layout, values), as the generated
// designer file carries them. Resource.StyleableAndXml.Designer.cs holds the other pieces (Styleable, Xml); the Style
// piece of Resource.StyleConstructors.Designer.cs (left out of the build: it repeats the class attribute) stands here.
namespace Evsavik.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            static Drawable()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Drawable()
            {
            }

            // aapt resource value: 0x7F070000
            public const int ArrowDownBlack = 2131165184;

            // aapt resource value: 0x7F070001
            public const int User = 2131165185;

            // aapt resource value: 0x7F070002
            public const int action = 2131165186;

            // aapt resource value: 0x7F070003
            public const int add = 2131165187;

            // aapt resource value: 0x7F070004
            public const int arrowmoc = 2131165188;

            // aapt resource value: 0x7F070005
            public const int audits = 2131165189;

            // aapt resource value: 0x7F070006
            public const int c360logo = 2131165190;

            // aapt resource value: 0x7F070007
            public const int caring = 2131165191;

            // aapt resource value: 0x7F070008
            public const int ccalender = 2131165192;

            // aapt resource value: 0x7F070009
            public const int cedit = 2131165193;

            // aapt resource value: 0x7F07000A
            public const int cflag = 2131165194;

            // aapt resource value: 0x7F07000B
            public const int check = 2131165195;

            // aapt resource value: 0x7F07000C
            public const int checkFilter = 2131165196;

            // aapt resource value: 0x7F07000D
            public const int @checked = 2131165197;

            // aapt resource value: 0x7F07000E
            public const int checkradio = 2131165198;

            // aapt resource value: 0x7F07000F
            public const int clock = 2131165199;

            // aapt resource value: 0x7F070010
            public const int close = 2131165200;

            // aapt resource value: 0x7F070011
            public const int cmessage = 2131165201;

            // aapt resource value: 0x7F070012
            public const int csecure = 2131165202;

            // aapt resource value: 0x7F070013
            public const int cstag = 2131165203;

            // aapt resource value: 0x7F070014
            public const int deleteicon = 2131165204;

            // aapt resource value: 0x7F070015
            public const int deletenew = 2131165205;

            // aapt resource value: 0x7F070016
            public const int documents = 2131165206;

            // aapt resource value: 0x7F070017
            public const int downarrow = 2131165207;

            // aapt resource value: 0x7F070018
            public const int download = 2131165208;

            // aapt resource value: 0x7F070019
            public const int download1 = 2131165209;

            // aapt resource value: 0x7F07001A
            public const int download2 = 2131165210;

            // aapt resource value: 0x7F07001B
            public const int editAction = 2131165211;

            // aapt resource value: 0x7F07001C
            public const int editicon = 2131165212;

            // aapt resource value: 0x7F07001D
            public const int editnew = 2131165213;

            // aapt resource value: 0x7F07001E
            public const int effective = 2131165214;

            // aapt resource value: 0x7F07001F
            public const int email = 2131165215;

            // aapt resource value: 0x7F070020
            public const int evsavik = 2131165216;

            // aapt resource value: 0x7F070021
            public const int filterIcon = 2131165217;

            // aapt resource value: 0x7F070022
            public const int flag = 2131165218;

            // aapt resource value: 0x7F070023
            public const int historynew = 2131165219;

            // aapt resource value: 0x7F070024
            public const int ic_arrow_back_white = 2131165220;

            // aapt resource value: 0x7F070025
            public const int ic_hamburger = 2131165221;

            // aapt resource value: 0x7F070026
            public const int icon = 2131165222;

            // aapt resource value: 0x7F070027
            public const int images = 2131165223;

            // aapt resource value: 0x7F070028
            public const int incidentboard = 2131165224;

            // aapt resource value: 0x7F070029
            public const int kloe = 2131165225;

            // aapt resource value: 0x7F07002A
            public const int logout = 2131165226;

            // aapt resource value: 0x7F07002B
            public const int mattressdeleteicon = 2131165227;

            // aapt resource value: 0x7F07002C
            public const int mattresshistoryicon = 2131165228;

            // aapt resource value: 0x7F07002D
            public const int medical = 2131165229;

            // aapt resource value: 0x7F07002E
            public const int mockInspectionsaction = 2131165230;

            // aapt resource value: 0x7F07002F
            public const int mockinspection = 2131165231;

            // aapt resource value: 0x7F070030
            public const int newaddicon = 2131165232;

            // aapt resource value: 0x7F070031
            public const int newdownarrow = 2131165233;

            // aapt resource value: 0x7F070032
            public const int newfilterimage = 2131165234;

            // aapt resource value: 0x7F070033
            public const int next = 2131165235;

            // aapt resource value: 0x7F070034
            public const int notApplicableAnswered = 2131165236;

            // aapt resource value: 0x7F070035
            public const int notApplicableUnAnswered = 2131165237;

            // aapt resource value: 0x7F070036
            public const int ones = 2131165238;

            // aapt resource value: 0x7F070037
            public const int password = 2131165239;

            // aapt resource value: 0x7F070038
            public const int pdfimage = 2131165240;

            // aapt resource value: 0x7F070039
            public const int photo = 2131165241;

            // aapt resource value: 0x7F07003A
            public const int plusmoc = 2131165242;

            // aapt resource value: 0x7F07003B
            public const int preview = 2131165243;

            // aapt resource value: 0x7F07003C
            public const int question = 2131165244;

            // aapt resource value: 0x7F07003D
            public const int questionscalender = 2131165245;

            // aapt resource value: 0x7F07003E
            public const int questionsedit = 2131165246;

            // aapt resource value: 0x7F07003F
            public const int rationale = 2131165247;

            // aapt resource value: 0x7F070040
            public const int redFlag = 2131165248;

            // aapt resource value: 0x7F070041
            public const int redflag = 2131165249;

            // aapt resource value: 0x7F070042
            public const int responsive = 2131165250;

            // aapt resource value: 0x7F070043
            public const int rightarrow = 2131165251;

            // aapt resource value: 0x7F070044
            public const int s = 2131165252;

            // aapt resource value: 0x7F070045
            public const int safe = 2131165253;

            // aapt resource value: 0x7F070046
            public const int sections = 2131165254;

            // aapt resource value: 0x7F070047
            public const int selcetdhouse = 2131165255;

            // aapt resource value: 0x7F070048
            public const int selecetddownload = 2131165256;

            // aapt resource value: 0x7F070049
            public const int selecetdperson = 2131165257;

            // aapt resource value: 0x7F07004A
            public const int selectedhospital = 2131165258;

            // aapt resource value: 0x7F07004B
            public const int selectedinjury = 2131165259;

            // aapt resource value: 0x7F07004C
            public const int selecteduser = 2131165260;

            // aapt resource value: 0x7F07004D
            public const int selectedvillage = 2131165261;

            // aapt resource value: 0x7F07004E
            public const int selectedworkflow = 2131165262;

            // aapt resource value: 0x7F07004F
            public const int serviceusers = 2131165263;

            // aapt resource value: 0x7F070050
            public const int shadow = 2131165264;

            // aapt resource value: 0x7F070051
            public const int three = 2131165265;

            // aapt resource value: 0x7F070052
            public const int threes = 2131165266;

            // aapt resource value: 0x7F070053
            public const int thumbsDown1 = 2131165267;

            // aapt resource value: 0x7F070054
            public const int thumbsDown2 = 2131165268;

            // aapt resource value: 0x7F070055
            public const int thumbsUp1 = 2131165269;

            // aapt resource value: 0x7F070056
            public const int thumbsUp2 = 2131165270;

            // aapt resource value: 0x7F070057
            public const int tickMark = 2131165271;

            // aapt resource value: 0x7F070058
            public const int tickmark = 2131165272;

            // aapt resource value: 0x7F070059
            public const int two = 2131165273;

            // aapt resource value: 0x7F07005A
            public const int twos = 2131165274;

            // aapt resource value: 0x7F07005B
            public const int uncheck = 2131165275;

            // aapt resource value: 0x7F07005C
            public const int uncheckFilter = 2131165276;

            // aapt resource value: 0x7F07005D
            public const int @unchecked = 2131165277;

            // aapt resource value: 0x7F07005E
            public const int uncheckradio = 2131165278;

            // aapt resource value: 0x7F07005F
            public const int unselecetddownload = 2131165279;

            // aapt resource value: 0x7F070060
            public const int unselectedhospital = 2131165280;

            // aapt resource value: 0x7F070061
            public const int unselectedhouse = 2131165281;

            // aapt resource value: 0x7F070062
            public const int unselectedinjury = 2131165282;

            // aapt resource value: 0x7F070063
            public const int unselectedperson = 2131165283;

            // aapt resource value: 0x7F070064
            public const int unselecteduser = 2131165284;

            // aapt resource value: 0x7F070065
            public const int unselectedvillage = 2131165285;

            // aapt resource value: 0x7F070066
            public const int unselectedworkflow = 2131165286;

            // aapt resource value: 0x7F070067
            public const int uparrow = 2131165287;

            // aapt resource value: 0x7F070068
            public const int username = 2131165288;

            // aapt resource value: 0x7F070069
            public const int viewicon = 2131165289;

            // aapt resource value: 0x7F07006A
            public const int warning = 2131165290;

            // aapt resource value: 0x7F07006B
            public const int wellLed = 2131165291;
        }

        public partial class Id
        {
            static Id()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Id()
            {
            }

            // aapt resource value: 0x7F080000
            public const int sliding_tabs = 2131230720;

            // aapt resource value: 0x7F080001
            public const int toolbar = 2131230721;
        }

        public partial class Layout
        {
            static Layout()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Layout()
            {
            }

            // aapt resource value: 0x7F0B0000
            public const int tabs = 2131427328;

            // aapt resource value: 0x7F0B0001
            public const int toolbar = 2131427329;
        }

        public partial class Style
        {
            static Style()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Style()
            {
            }

            // aapt resource value: 0x7F0F0000
            public const int MyTheme = 2131689472;

            // aapt resource value: 0x7F0F0001
            public const int MyTheme_Base = 2131689473;

            // aapt resource value: 0x7F0F0002
            public const int Theme_Splash = 2131689474;
        }
    }
}

#pragma warning restore 1591
