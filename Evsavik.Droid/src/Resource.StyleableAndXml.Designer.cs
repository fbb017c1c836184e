#pragma warning disable 1591

namespace Evsavik.Droid
{
	/// <summary>
	/// All resource IDs which are generated from Android XML resources.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.0.0.73")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		private Resource()
		{
		}

		public partial class Styleable
		{
			static Styleable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Styleable()
			{
			}

			public static int[] ActionBar = new int[] {
				2130903091,
				2130903092,
				2130903093,
				2130903189,
				2130903190,
				2130903191,
				2130903192,
				2130903193,
				2130903194,
				2130903208,
				2130903213,
				2130903214,
				2130903234,
				2130903277,
				2130903282,
				2130903287,
				2130903288,
				2130903290,
				2130903300,
				2130903310,
				2130903349,
				2130903361,
				2130903379,
				2130903383,
				2130903384,
				2130903434,
				2130903437,
				2130903507,
				2130903517};
			public static int[] ActionBarLayout = new int[] {
				16842931};
			public static int[] ActionMenuItemView = new int[] {
				16843071};
			public static int[] ActionMenuView = new int[] {
				-1};
			public static int[] ActionMode = new int[] {
				2130903091,
				2130903092,
				2130903169,
				2130903277,
				2130903437,
				2130903517};
			public static int[] ActivityChooserView = new int[] {
				2130903239,
				2130903301};
			public static int[] AlertDialog = new int[] {
				16842994,
				2130903125,
				2130903126,
				2130903338,
				2130903339,
				2130903358,
				2130903410,
				2130903411};
			public static int[] AnimatedStateListDrawableCompat = new int[] {
				16843036,
				16843156,
				16843157,
				16843158,
				16843532,
				16843533};
			public static int[] AnimatedStateListDrawableItem = new int[] {
				16842960,
				16843161};
			public static int[] AnimatedStateListDrawableTransition = new int[] {
				16843161,
				16843849,
				16843850,
				16843851};
			public static int[] AppBarLayout = new int[] {
				16842964,
				16843919,
				16844096,
				2130903234,
				2130903240,
				2130903331};
			public static int[] AppBarLayoutStates = new int[] {
				2130903424,
				2130903425,
				2130903426,
				2130903427};
			public static int[] AppBarLayout_Layout = new int[] {
				2130903329,
				2130903330};
			public static int[] AppCompatImageView = new int[] {
				16843033,
				2130903421,
				2130903505,
				2130903506};
			public static int[] AppCompatSeekBar = new int[] {
				16843074,
				2130903502,
				2130903503,
				2130903504};
			public static int[] AppCompatTextHelper = new int[] {
				16842804,
				16843117,
				16843118,
				16843119,
				16843120,
				16843666,
				16843667};
			public static int[] AppCompatTextView = new int[] {
				16842804,
				2130903086,
				2130903087,
				2130903088,
				2130903089,
				2130903090,
				2130903218,
				2130903219,
				2130903220,
				2130903221,
				2130903223,
				2130903224,
				2130903225,
				2130903226,
				2130903259,
				2130903262,
				2130903271,
				2130903318,
				2130903332,
				2130903469,
				2130903495};
			public static int[] AppCompatTheme = new int[] {
				16842839,
				16842926,
				2130903040,
				2130903041,
				2130903042,
				2130903043,
				2130903044,
				2130903045,
				2130903046,
				2130903047,
				2130903048,
				2130903049,
				2130903050,
				2130903051,
				2130903052,
				2130903054,
				2130903055,
				2130903056,
				2130903057,
				2130903058,
				2130903059,
				2130903060,
				2130903061,
				2130903062,
				2130903063,
				2130903064,
				2130903065,
				2130903066,
				2130903067,
				2130903068,
				2130903069,
				2130903070,
				2130903071,
				2130903072,
				2130903075,
				2130903076,
				2130903077,
				2130903078,
				2130903079,
				2130903085,
				2130903104,
				2130903118,
				2130903119,
				2130903120,
				2130903121,
				2130903122,
				2130903127,
				2130903128,
				2130903138,
				2130903143,
				2130903176,
				2130903177,
				2130903178,
				2130903179,
				2130903180,
				2130903181,
				2130903182,
				2130903183,
				2130903184,
				2130903186,
				2130903201,
				2130903210,
				2130903211,
				2130903212,
				2130903215,
				2130903217,
				2130903229,
				2130903230,
				2130903231,
				2130903232,
				2130903233,
				2130903287,
				2130903299,
				2130903334,
				2130903335,
				2130903336,
				2130903337,
				2130903340,
				2130903341,
				2130903342,
				2130903343,
				2130903344,
				2130903345,
				2130903346,
				2130903347,
				2130903348,
				2130903370,
				2130903371,
				2130903372,
				2130903378,
				2130903380,
				2130903388,
				2130903389,
				2130903390,
				2130903391,
				2130903401,
				2130903402,
				2130903403,
				2130903404,
				2130903418,
				2130903419,
				2130903441,
				2130903480,
				2130903481,
				2130903482,
				2130903483,
				2130903485,
				2130903486,
				2130903487,
				2130903488,
				2130903491,
				2130903492,
				2130903519,
				2130903520,
				2130903521,
				2130903522,
				2130903529,
				2130903540,
				2130903541,
				2130903542,
				2130903543,
				2130903544,
				2130903545,
				2130903546,
				2130903547,
				2130903548,
				2130903549};
			public static int[] BottomAppBar = new int[] {
				2130903094,
				2130903248,
				2130903249,
				2130903250,
				2130903251,
				2130903283};
			public static int[] BottomNavigationView = new int[] {
				2130903234,
				2130903304,
				2130903306,
				2130903308,
				2130903309,
				2130903313,
				2130903314,
				2130903315,
				2130903317,
				2130903357};
			public static int[] BottomSheetBehavior_Layout = new int[] {
				2130903098,
				2130903099,
				2130903101,
				2130903102};
			public static int[] ButtonBarLayout = new int[] {
				2130903080};
			public static int[] Capability = new int[] {
				2130903387,
				2130903405};
			public static int[] CardView = new int[] {
				16843071,
				16843072,
				2130903131,
				2130903132,
				2130903133,
				2130903134,
				2130903135,
				2130903136,
				2130903195,
				2130903196,
				2130903197,
				2130903198,
				2130903199};
			public static int[] Chip = new int[] {
				16842804,
				16842923,
				16843039,
				16843087,
				16843237,
				2130903140,
				2130903141,
				2130903142,
				2130903144,
				2130903145,
				2130903146,
				2130903148,
				2130903149,
				2130903150,
				2130903151,
				2130903152,
				2130903153,
				2130903158,
				2130903159,
				2130903160,
				2130903162,
				2130903163,
				2130903164,
				2130903165,
				2130903166,
				2130903167,
				2130903168,
				2130903281,
				2130903291,
				2130903295,
				2130903394,
				2130903408,
				2130903493,
				2130903496};
			public static int[] ChipGroup = new int[] {
				2130903139,
				2130903154,
				2130903155,
				2130903156,
				2130903412,
				2130903413};
			public static int[] CirclePageIndicator = new int[] {
				2130903531,
				2130903533,
				2130903534,
				2130903535,
				2130903536,
				2130903537,
				2130903538,
				2130903539};
			public static int[] CollapsingToolbarLayout = new int[] {
				2130903172,
				2130903173,
				2130903200,
				2130903241,
				2130903242,
				2130903243,
				2130903244,
				2130903245,
				2130903246,
				2130903247,
				2130903395,
				2130903397,
				2130903429,
				2130903507,
				2130903508,
				2130903518};
			public static int[] CollapsingToolbarLayout_Layout = new int[] {
				2130903324,
				2130903325};
			public static int[] ColorStateListItem = new int[] {
				16843173,
				16843551,
				2130903081};
			public static int[] CompoundButton = new int[] {
				16843015,
				2130903123,
				2130903129,
				2130903130};
			public static int[] CoordinatorLayout = new int[] {
				2130903316,
				2130903428};
			public static int[] CoordinatorLayout_Layout = new int[] {
				16842931,
				2130903321,
				2130903322,
				2130903323,
				2130903326,
				2130903327,
				2130903328};
			public static int[] DesignTheme = new int[] {
				2130903107,
				2130903108};
			public static int[] DrawerArrowToggle = new int[] {
				2130903083,
				2130903084,
				2130903096,
				2130903175,
				2130903222,
				2130903274,
				2130903417,
				2130903498};
			public static int[] DrawerLayout = new int[] {
				2130903234};
			public static int[] FloatingActionButton = new int[] {
				2130903094,
				2130903095,
				2130903103,
				2130903234,
				2130903252,
				2130903253,
				2130903281,
				2130903289,
				2130903355,
				2130903382,
				2130903394,
				2130903408,
				2130903528};
			public static int[] FloatingActionButton_Behavior_Layout = new int[] {
				2130903097};
			public static int[] FlowLayout = new int[] {
				2130903311,
				2130903333};
			public static int[] FontFamily = new int[] {
				2130903263,
				2130903264,
				2130903265,
				2130903266,
				2130903267,
				2130903268,
				2130903269};
			public static int[] FontFamilyFont = new int[] {
				16844082,
				16844083,
				16844095,
				16844143,
				16844144,
				2130903261,
				2130903270,
				2130903271,
				2130903272,
				2130903527};
			public static int[] ForegroundLinearLayout = new int[] {
				16843017,
				16843264,
				2130903273};
			public static int[] Fragment = new int[] {
				16842755,
				16842960,
				16842961};
			public static int[] FragmentContainerView = new int[] {
				16842755,
				16842961};
			public static int[] GradientColor = new int[] {
				16843165,
				16843166,
				16843169,
				16843170,
				16843171,
				16843172,
				16843265,
				16843275,
				16844048,
				16844049,
				16844050,
				16844051};
			public static int[] GradientColorItem = new int[] {
				16843173,
				16844052};
			public static int[] ItemsViewRendererTheme = new int[] {
				2130903174};
			public static int[] LinearLayoutCompat = new int[] {
				16842927,
				16842948,
				16843046,
				16843047,
				16843048,
				2130903214,
				2130903216,
				2130903356,
				2130903407};
			public static int[] LinearLayoutCompat_Layout = new int[] {
				16842931,
				16842996,
				16842997,
				16843137};
			public static int[] ListPopupWindow = new int[] {
				16843436,
				16843437};
			public static int[] MaterialButton = new int[] {
				16843191,
				16843192,
				16843193,
				16843194,
				2130903094,
				2130903095,
				2130903203,
				2130903290,
				2130903292,
				2130903293,
				2130903294,
				2130903296,
				2130903297,
				2130903394,
				2130903430,
				2130903431};
			public static int[] MaterialCardView = new int[] {
				2130903430,
				2130903431};
			public static int[] MaterialComponentsTheme = new int[] {
				2130903107,
				2130903108,
				2130903147,
				2130903157,
				2130903161,
				2130903176,
				2130903177,
				2130903183,
				2130903184,
				2130903185,
				2130903233,
				2130903260,
				2130903351,
				2130903352,
				2130903362,
				2130903396,
				2130903414,
				2130903465,
				2130903470,
				2130903471,
				2130903472,
				2130903473,
				2130903474,
				2130903475,
				2130903476,
				2130903477,
				2130903478,
				2130903479,
				2130903484,
				2130903489,
				2130903490,
				2130903494};
			public static int[] MenuGroup = new int[] {
				16842766,
				16842960,
				16843156,
				16843230,
				16843231,
				16843232};
			public static int[] MenuItem = new int[] {
				16842754,
				16842766,
				16842960,
				16843014,
				16843156,
				16843230,
				16843231,
				16843233,
				16843234,
				16843235,
				16843236,
				16843237,
				16843375,
				2130903053,
				2130903073,
				2130903074,
				2130903082,
				2130903188,
				2130903296,
				2130903297,
				2130903364,
				2130903406,
				2130903523};
			public static int[] MenuView = new int[] {
				16842926,
				16843052,
				16843053,
				16843054,
				16843055,
				16843056,
				16843057,
				2130903381,
				2130903432};
			public static int[] NavigationView = new int[] {
				16842964,
				16842973,
				16843039,
				2130903234,
				2130903276,
				2130903304,
				2130903305,
				2130903307,
				2130903309,
				2130903312,
				2130903315,
				2130903357};
			public static int[] PopupWindow = new int[] {
				16843126,
				16843465,
				2130903365};
			public static int[] PopupWindowBackgroundState = new int[] {
				2130903423};
			public static int[] RecycleListView = new int[] {
				2130903366,
				2130903369};
			public static int[] RecyclerView = new int[] {
				16842948,
				16842987,
				16842993,
				2130903254,
				2130903255,
				2130903256,
				2130903257,
				2130903258,
				2130903320,
				2130903393,
				2130903416,
				2130903422};
			public static int[] ScrimInsetsFrameLayout = new int[] {
				2130903302};
			public static int[] ScrollingViewBehavior_Layout = new int[] {
				2130903100};
			public static int[] ScrollViewRendererTheme = new int[] {
				2130903398};
			public static int[] SearchView = new int[] {
				16842970,
				16843039,
				16843296,
				16843364,
				2130903162,
				2130903187,
				2130903209,
				2130903275,
				2130903298,
				2130903319,
				2130903385,
				2130903386,
				2130903399,
				2130903400,
				2130903433,
				2130903438,
				2130903530};
			public static int[] Snackbar = new int[] {
				2130903414,
				2130903415};
			public static int[] SnackbarLayout = new int[] {
				16843039,
				2130903234,
				2130903353};
			public static int[] Spinner = new int[] {
				16842930,
				16843126,
				16843131,
				16843362,
				2130903379};
			public static int[] StateListDrawable = new int[] {
				16843036,
				16843156,
				16843157,
				16843158,
				16843532,
				16843533};
			public static int[] StateListDrawableItem = new int[] {
				16843161};
			public static int[] SwitchCompat = new int[] {
				16843044,
				16843045,
				16843074,
				2130903409,
				2130903420,
				2130903439,
				2130903440,
				2130903442,
				2130903499,
				2130903500,
				2130903501,
				2130903524,
				2130903525,
				2130903526};
			public static int[] TabItem = new int[] {
				16842754,
				16842994,
				16843087};
			public static int[] TabLayout = new int[] {
				2130903443,
				2130903444,
				2130903445,
				2130903446,
				2130903447,
				2130903448,
				2130903449,
				2130903450,
				2130903451,
				2130903452,
				2130903453,
				2130903454,
				2130903455,
				2130903456,
				2130903457,
				2130903458,
				2130903459,
				2130903460,
				2130903461,
				2130903462,
				2130903463,
				2130903464,
				2130903466,
				2130903467,
				2130903468};
			public static int[] TextAppearance = new int[] {
				16842901,
				16842902,
				16842903,
				16842904,
				16842906,
				16842907,
				16843105,
				16843106,
				16843107,
				16843108,
				16843692,
				16844165,
				2130903262,
				2130903271,
				2130903469,
				2130903495};
			public static int[] TextInputLayout = new int[] {
				16842906,
				16843088,
				2130903109,
				2130903110,
				2130903111,
				2130903112,
				2130903113,
				2130903114,
				2130903115,
				2130903116,
				2130903117,
				2130903204,
				2130903205,
				2130903206,
				2130903207,
				2130903237,
				2130903238,
				2130903278,
				2130903279,
				2130903280,
				2130903284,
				2130903285,
				2130903286,
				2130903373,
				2130903374,
				2130903375,
				2130903376,
				2130903377};
			public static int[] ThemeEnforcement = new int[] {
				16842804,
				2130903235,
				2130903236};
			public static int[] Toolbar = new int[] {
				16842927,
				16843072,
				2130903124,
				2130903170,
				2130903171,
				2130903189,
				2130903190,
				2130903191,
				2130903192,
				2130903193,
				2130903194,
				2130903349,
				2130903350,
				2130903354,
				2130903357,
				2130903359,
				2130903360,
				2130903379,
				2130903434,
				2130903435,
				2130903436,
				2130903507,
				2130903509,
				2130903510,
				2130903511,
				2130903512,
				2130903513,
				2130903514,
				2130903515,
				2130903516};
			public static int[] View = new int[] {
				16842752,
				16842970,
				2130903367,
				2130903368,
				2130903497};
			public static int[] ViewBackgroundHelper = new int[] {
				16842964,
				2130903094,
				2130903095};
			public static int[] ViewPagerIndicator = new int[] {
				2130903532};
			public static int[] ViewStubCompat = new int[] {
				16842960,
				16842994,
				16842995};
		}
		
		public partial class Xml
		{
			
			// aapt resource value: 2131755008
			public const int file_paths = 2131755008;
			
			// aapt resource value: 2131755009
			public const int image_share_filepaths = 2131755009;
			
			// aapt resource value: 2131755010
			public const int xamarin_essentials_fileprovider_file_paths = 2131755010;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
