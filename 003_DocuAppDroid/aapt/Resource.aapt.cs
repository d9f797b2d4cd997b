namespace DocuApp.Droid {
	public partial class Resource {
		public partial class Drawable {
			public const int app_info = 2130837504;
			public const int ecoadd_iphone_1 = 2130837505;
			public const int ecoadd_iphone_2 = 2130837506;
			public const int ecoadd_iphone_3 = 2130837507;
			public const int i_0_app_laden = 2130837508;
			public const int i_arrow = 2130837509;
			public const int i_lupe = 2130837510;
			public const int ic_flash_off = 2130837511;
			public const int ic_flash_on = 2130837512;
			public const int icon = 2130837513;
			public const int weiter = 2130837514;
		}
		public partial class Id {
			public const int bar_text = 2131099649;
			public const int cancel_button = 2131099650;
			public const int header_text = 2131099648;
			public const int torch_button = 2131099651;
		}
		public partial class Layout {
			public const int activity_zxingscan = 2130903040;
			public const int tabs = 2130903041;
			public const int toolbar = 2130903042;
		}
	}
}
