#pragma warning disable 1591

namespace Veltenex.Client.Android.Phone {
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			global::ZXing.Mobile.Resource.Id.contentFrame = global::Veltenex.Client.Android.Phone.Resource.Id.contentFrame;
			global::ZXing.Mobile.Resource.Layout.zxingscanneractivitylayout = global::Veltenex.Client.Android.Phone.Resource.Layout.zxingscanneractivitylayout;
			global::ZXing.Mobile.Resource.Layout.zxingscannerfragmentlayout = global::Veltenex.Client.Android.Phone.Resource.Layout.zxingscannerfragmentlayout;
		}
		
		public Resource() {
		}
		
		public class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
			
			// aapt resource value: 0x7f010001
			public const int cameraBearing = 2130771969;
			
			// aapt resource value: 0x7f010002
			public const int cameraTargetLat = 2130771970;
			
			// aapt resource value: 0x7f010003
			public const int cameraTargetLng = 2130771971;
			
			// aapt resource value: 0x7f010004
			public const int cameraTilt = 2130771972;
			
			// aapt resource value: 0x7f010005
			public const int cameraZoom = 2130771973;
			
			// aapt resource value: 0x7f010000
			public const int mapType = 2130771968;
			
			// aapt resource value: 0x7f010011
			public const int RatingBarStyle = 2130771985;
			
			// aapt resource value: 0x7f01000e
			public const int ratingBarStyleBig = 2130771982;
			
			// aapt resource value: 0x7f010012
			public const int ratingBarStyleMedium = 2130771986;
			
			// aapt resource value: 0x7f01000f
			public const int ratingButtonStyle = 2130771983;
			
			// aapt resource value: 0x7f010010
			public const int tabStyle = 2130771984;
			
			// aapt resource value: 0x7f010006
			public const int uiCompass = 2130771974;
			
			// aapt resource value: 0x7f010007
			public const int uiRotateGestures = 2130771975;
			
			// aapt resource value: 0x7f010008
			public const int uiScrollGestures = 2130771976;
			
			// aapt resource value: 0x7f010009
			public const int uiTiltGestures = 2130771977;
			
			// aapt resource value: 0x7f01000a
			public const int uiZoomControls = 2130771978;
			
			// aapt resource value: 0x7f01000b
			public const int uiZoomGestures = 2130771979;
			
			// aapt resource value: 0x7f01000c
			public const int useViewLifecycle = 2130771980;
			
			// aapt resource value: 0x7f010013
			public const int VeltenexTextView = 2130771987;
			
			// aapt resource value: 0x7f01000d
			public const int zOrderOnTop = 2130771981;
		}
		
		public class Color {
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
			
			// aapt resource value: 0x7f04000f
			public const int color_main = 2130968591;
			
			// aapt resource value: 0x7f040009
			public const int common_action_bar_splitter = 2130968585;
			
			// aapt resource value: 0x7f040000
			public const int common_signin_btn_dark_text_default = 2130968576;
			
			// aapt resource value: 0x7f040002
			public const int common_signin_btn_dark_text_disabled = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int common_signin_btn_dark_text_focused = 2130968579;
			
			// aapt resource value: 0x7f040001
			public const int common_signin_btn_dark_text_pressed = 2130968577;
			
			// aapt resource value: 0x7f040008
			public const int common_signin_btn_default_background = 2130968584;
			
			// aapt resource value: 0x7f040004
			public const int common_signin_btn_light_text_default = 2130968580;
			
			// aapt resource value: 0x7f040006
			public const int common_signin_btn_light_text_disabled = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int common_signin_btn_light_text_focused = 2130968583;
			
			// aapt resource value: 0x7f040005
			public const int common_signin_btn_light_text_pressed = 2130968581;
			
			// aapt resource value: 0x7f04000c
			public const int common_signin_btn_text_dark = 2130968588;
			
			// aapt resource value: 0x7f04000d
			public const int common_signin_btn_text_light = 2130968589;
			
			// aapt resource value: 0x7f04000b
			public const int grayText = 2130968587;
			
			// aapt resource value: 0x7f04000e
			public const int tab_textcolor = 2130968590;
			
			// aapt resource value: 0x7f04000a
			public const int themeBackground = 2130968586;
		}
		
		public class Drawable {
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
			
			// aapt resource value: 0x7f020082
			public const int action_bar_home = 2130837634;
			
			// aapt resource value: 0x7f020000
			public const int action_button = 2130837504;
			
			// aapt resource value: 0x7f020083
			public const int action_button_background = 2130837635;
			
			// aapt resource value: 0x7f020084
			public const int Action_Edit = 2130837636;
			
			// aapt resource value: 0x7f020085
			public const int Action_Edit_Dark = 2130837637;
			
			// aapt resource value: 0x7f020086
			public const int action_search = 2130837638;
			
			// aapt resource value: 0x7f020001
			public const int actionbtn = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int actionbtn_pressed = 2130837506;
			
			// aapt resource value: 0x7f020087
			public const int ActionButtonShareImageStates = 2130837639;
			
			// aapt resource value: 0x7f020088
			public const int actions_selection_sale = 2130837640;
			
			// aapt resource value: 0x7f020003
			public const int address_row = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int alert = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int alert_right = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int animated_splash = 2130837510;
			
			// aapt resource value: 0x7f020089
			public const int app_bar_background = 2130837641;
			
			// aapt resource value: 0x7f020007
			public const int arrow = 2130837511;
			
			// aapt resource value: 0x7f02008a
			public const int arrow_left = 2130837642;
			
			// aapt resource value: 0x7f020008
			public const int arrow_small = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int avatar = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int average_rating_bg = 2130837514;
			
			// aapt resource value: 0x7f02008b
			public const int Background__SelectableSquare = 2130837643;
			
			// aapt resource value: 0x7f02000b
			public const int barcode_rect = 2130837515;
			
			// aapt resource value: 0x7f02008c
			public const int basket_item_background = 2130837644;
			
			// aapt resource value: 0x7f02000c
			public const int bg = 2130837516;
			
			// aapt resource value: 0x7f02008d
			public const int bg_add_complete_hint = 2130837645;
			
			// aapt resource value: 0x7f02000d
			public const int biggraystar = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int block_bg = 2130837518;
			
			// aapt resource value: 0x7f02008e
			public const int BlueButtonImage = 2130837646;
			
			// aapt resource value: 0x7f02008f
			public const int BlueButtonSmallImage = 2130837647;
			
			// aapt resource value: 0x7f02000f
			public const int btn_accept = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int btn_edit = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int btn_facebook = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int btn_facebook_pressed = 2130837522;
			
			// aapt resource value: 0x7f020090
			public const int btn_info_normal = 2130837648;
			
			// aapt resource value: 0x7f020013
			public const int btn_menu = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int btn_more = 2130837524;
			
			// aapt resource value: 0x7f020091
			public const int btn_now_bg = 2130837649;
			
			// aapt resource value: 0x7f020015
			public const int btn_password = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int btn_password_pressed = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int btn_search = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int btn_share = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int btn_sidebar = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int btn_twitter = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int btn_twitter_pressed = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int btn_vk = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int btn_vk_pressed = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int button = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int button_alert = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int button_buy = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int button_count = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int button_dark = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int button_fb = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int button_order = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int button_pass_rapair = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int button_red = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int button_tw = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int button_vk = 2130837544;
			
			// aapt resource value: 0x7f020092
			public const int ButtonSearch = 2130837650;
			
			// aapt resource value: 0x7f020093
			public const int buy_button_background = 2130837651;
			
			// aapt resource value: 0x7f020094
			public const int Catalog_Address_BackgroundSelector = 2130837652;
			
			// aapt resource value: 0x7f020029
			public const int catalog_item = 2130837545;
			
			// aapt resource value: 0x7f020095
			public const int CatalogFilterProgress = 2130837653;
			
			// aapt resource value: 0x7f020096
			public const int CatalogFilterProgressBackground = 2130837654;
			
			// aapt resource value: 0x7f020097
			public const int CatalogProductItemSale = 2130837655;
			
			// aapt resource value: 0x7f02002a
			public const int check_mark = 2130837546;
			
			// aapt resource value: 0x7f020098
			public const int Checkbox = 2130837656;
			
			// aapt resource value: 0x7f02002b
			public const int checkmark = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int checkmark_checked = 2130837548;
			
			// aapt resource value: 0x7f020099
			public const int choices = 2130837657;
			
			// aapt resource value: 0x7f02002d
			public const int clock = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int clock_white = 2130837550;
			
			// aapt resource value: 0x7f02009a
			public const int comment_field_selector = 2130837658;
			
			// aapt resource value: 0x7f02009b
			public const int Common_Controls_TextBox = 2130837659;
			
			// aapt resource value: 0x7f02009c
			public const int Common_DropDown_Row = 2130837660;
			
			// aapt resource value: 0x7f02009d
			public const int Common_ProfileActivity_ListView_AddressItem = 2130837661;
			
			// aapt resource value: 0x7f02002f
			public const int common_signin_btn_icon_dark = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int common_signin_btn_icon_disabled_dark = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int common_signin_btn_icon_disabled_focus_dark = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int common_signin_btn_icon_disabled_focus_light = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int common_signin_btn_icon_disabled_light = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int common_signin_btn_icon_focus_dark = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int common_signin_btn_icon_focus_light = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int common_signin_btn_icon_light = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int common_signin_btn_icon_normal_dark = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int common_signin_btn_icon_normal_light = 2130837560;
			
			// aapt resource value: 0x7f020039
			public const int common_signin_btn_icon_pressed_dark = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int common_signin_btn_icon_pressed_light = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int common_signin_btn_text_dark = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int common_signin_btn_text_disabled_dark = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int common_signin_btn_text_disabled_focus_dark = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int common_signin_btn_text_disabled_focus_light = 2130837566;
			
			// aapt resource value: 0x7f02003f
			public const int common_signin_btn_text_disabled_light = 2130837567;
			
			// aapt resource value: 0x7f020040
			public const int common_signin_btn_text_focus_dark = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int common_signin_btn_text_focus_light = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int common_signin_btn_text_light = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int common_signin_btn_text_normal_dark = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int common_signin_btn_text_normal_light = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int common_signin_btn_text_pressed_dark = 2130837573;
			
			// aapt resource value: 0x7f020046
			public const int common_signin_btn_text_pressed_light = 2130837574;
			
			// aapt resource value: 0x7f02009e
			public const int Common_Spinner_TextBox = 2130837662;
			
			// aapt resource value: 0x7f020047
			public const int content_new = 2130837575;
			
			// aapt resource value: 0x7f020048
			public const int ctrl = 2130837576;
			
			// aapt resource value: 0x7f02009f
			public const int DeleteIcon = 2130837663;
			
			// aapt resource value: 0x7f020049
			public const int dialog_bottom_holo_light = 2130837577;
			
			// aapt resource value: 0x7f02004a
			public const int dialog_full_holo_light = 2130837578;
			
			// aapt resource value: 0x7f02004b
			public const int dialog_middle_holo_light = 2130837579;
			
			// aapt resource value: 0x7f02004c
			public const int dialog_top_holo_light = 2130837580;
			
			// aapt resource value: 0x7f02004d
			public const int discountbg = 2130837581;
			
			// aapt resource value: 0x7f02004e
			public const int edit = 2130837582;
			
			// aapt resource value: 0x7f02004f
			public const int edit2 = 2130837583;
			
			// aapt resource value: 0x7f0200a0
			public const int edit_text_background = 2130837664;
			
			// aapt resource value: 0x7f0200a1
			public const int editText = 2130837665;
			
			// aapt resource value: 0x7f0200a2
			public const int face_icon = 2130837666;
			
			// aapt resource value: 0x7f0200a3
			public const int gray_bubble = 2130837667;
			
			// aapt resource value: 0x7f0200a4
			public const int HeaderLogo = 2130837668;
			
			// aapt resource value: 0x7f0200a5
			public const int ic_action_time = 2130837669;
			
			// aapt resource value: 0x7f0200a6
			public const int ic_barcode = 2130837670;
			
			// aapt resource value: 0x7f0200a7
			public const int ic_btn_close_search = 2130837671;
			
			// aapt resource value: 0x7f0200a8
			public const int ic_view_search = 2130837672;
			
			// aapt resource value: 0x7f020050
			public const int Icon = 2130837584;
			
			// aapt resource value: 0x7f0200a9
			public const int icon_account_1 = 2130837673;
			
			// aapt resource value: 0x7f020051
			public const int icon_clear = 2130837585;
			
			// aapt resource value: 0x7f020052
			public const int icon_code = 2130837586;
			
			// aapt resource value: 0x7f020053
			public const int icon_magnifier = 2130837587;
			
			// aapt resource value: 0x7f0200aa
			public const int icon_phone = 2130837674;
			
			// aapt resource value: 0x7f0200ab
			public const int ImageRightArrow = 2130837675;
			
			// aapt resource value: 0x7f0200ac
			public const int item_count_button_background = 2130837676;
			
			// aapt resource value: 0x7f0200ad
			public const int list_item_bg_normal = 2130837677;
			
			// aapt resource value: 0x7f0200ae
			public const int list_selector_background_search = 2130837678;
			
			// aapt resource value: 0x7f0200af
			public const int ListCellSelector = 2130837679;
			
			// aapt resource value: 0x7f020054
			public const int listitem = 2130837588;
			
			// aapt resource value: 0x7f0200b0
			public const int login_btn_fb_selector = 2130837680;
			
			// aapt resource value: 0x7f0200b1
			public const int login_btn_q_selector = 2130837681;
			
			// aapt resource value: 0x7f0200b2
			public const int login_btn_tw_selector = 2130837682;
			
			// aapt resource value: 0x7f0200b3
			public const int login_btn_vk_selector = 2130837683;
			
			// aapt resource value: 0x7f020055
			public const int logo = 2130837589;
			
			// aapt resource value: 0x7f0200b4
			public const int Mainpage_InformationRow = 2130837684;
			
			// aapt resource value: 0x7f0200b5
			public const int Maps = 2130837685;
			
			// aapt resource value: 0x7f0200b6
			public const int MapViewMarker = 2130837686;
			
			// aapt resource value: 0x7f0200b7
			public const int MapViewSelectMarkerActive = 2130837687;
			
			// aapt resource value: 0x7f0200b8
			public const int menu_clicked2 = 2130837688;
			
			// aapt resource value: 0x7f0200b9
			public const int metro10 = 2130837689;
			
			// aapt resource value: 0x7f0200ba
			public const int metro11 = 2130837690;
			
			// aapt resource value: 0x7f0200bb
			public const int metro12 = 2130837691;
			
			// aapt resource value: 0x7f0200bc
			public const int metro13 = 2130837692;
			
			// aapt resource value: 0x7f0200bd
			public const int metro14 = 2130837693;
			
			// aapt resource value: 0x7f0200be
			public const int metro15 = 2130837694;
			
			// aapt resource value: 0x7f0200bf
			public const int metro16 = 2130837695;
			
			// aapt resource value: 0x7f0200c0
			public const int metro5 = 2130837696;
			
			// aapt resource value: 0x7f0200c1
			public const int metro6 = 2130837697;
			
			// aapt resource value: 0x7f0200c2
			public const int metro7 = 2130837698;
			
			// aapt resource value: 0x7f0200c3
			public const int metro8 = 2130837699;
			
			// aapt resource value: 0x7f0200c4
			public const int metro9 = 2130837700;
			
			// aapt resource value: 0x7f020056
			public const int metro_line0 = 2130837590;
			
			// aapt resource value: 0x7f020057
			public const int metro_line1 = 2130837591;
			
			// aapt resource value: 0x7f020058
			public const int metro_line10 = 2130837592;
			
			// aapt resource value: 0x7f020059
			public const int metro_line11 = 2130837593;
			
			// aapt resource value: 0x7f02005a
			public const int metro_line2 = 2130837594;
			
			// aapt resource value: 0x7f02005b
			public const int metro_line3 = 2130837595;
			
			// aapt resource value: 0x7f02005c
			public const int metro_line4 = 2130837596;
			
			// aapt resource value: 0x7f02005d
			public const int metro_line5 = 2130837597;
			
			// aapt resource value: 0x7f02005e
			public const int metro_line6 = 2130837598;
			
			// aapt resource value: 0x7f02005f
			public const int metro_line7 = 2130837599;
			
			// aapt resource value: 0x7f020060
			public const int metro_line8 = 2130837600;
			
			// aapt resource value: 0x7f020061
			public const int metro_line9 = 2130837601;
			
			// aapt resource value: 0x7f020062
			public const int navigation_accept = 2130837602;
			
			// aapt resource value: 0x7f020063
			public const int numberfield = 2130837603;
			
			// aapt resource value: 0x7f0200c5
			public const int phoneCell = 2130837701;
			
			// aapt resource value: 0x7f020064
			public const int phoneicon = 2130837604;
			
			// aapt resource value: 0x7f020065
			public const int picker = 2130837605;
			
			// aapt resource value: 0x7f020066
			public const int pin = 2130837606;
			
			// aapt resource value: 0x7f020067
			public const int pin_circle = 2130837607;
			
			// aapt resource value: 0x7f0200c6
			public const int PopupBackground = 2130837702;
			
			// aapt resource value: 0x7f0200c7
			public const int ProductMoreButtonImage = 2130837703;
			
			// aapt resource value: 0x7f020068
			public const int progressbar = 2130837608;
			
			// aapt resource value: 0x7f020069
			public const int range_slider = 2130837609;
			
			// aapt resource value: 0x7f02006a
			public const int rate_star_gray = 2130837610;
			
			// aapt resource value: 0x7f02006b
			public const int rate_star_yellow = 2130837611;
			
			// aapt resource value: 0x7f02006c
			public const int ratingbar = 2130837612;
			
			// aapt resource value: 0x7f02006d
			public const int ratingbar_big = 2130837613;
			
			// aapt resource value: 0x7f02006e
			public const int ratingbar_button = 2130837614;
			
			// aapt resource value: 0x7f02006f
			public const int @remove = 2130837615;
			
			// aapt resource value: 0x7f020070
			public const int row_with_horpadding = 2130837616;
			
			// aapt resource value: 0x7f0200c8
			public const int RowSelector = 2130837704;
			
			// aapt resource value: 0x7f0200c9
			public const int Sandwich = 2130837705;
			
			// aapt resource value: 0x7f020071
			public const int scale = 2130837617;
			
			// aapt resource value: 0x7f020072
			public const int scale_active = 2130837618;
			
			// aapt resource value: 0x7f0200ca
			public const int Search = 2130837706;
			
			// aapt resource value: 0x7f020073
			public const int selector_active = 2130837619;
			
			// aapt resource value: 0x7f020074
			public const int shadow = 2130837620;
			
			// aapt resource value: 0x7f020075
			public const int sidebar_item = 2130837621;
			
			// aapt resource value: 0x7f020076
			public const int sidebar_shadow = 2130837622;
			
			// aapt resource value: 0x7f020077
			public const int splash = 2130837623;
			
			// aapt resource value: 0x7f020078
			public const int star_gray_small = 2130837624;
			
			// aapt resource value: 0x7f020079
			public const int star_yellow_small = 2130837625;
			
			// aapt resource value: 0x7f0200cb
			public const int StoreInfoBubble_v2 = 2130837707;
			
			// aapt resource value: 0x7f02007a
			public const int tab_background = 2130837626;
			
			// aapt resource value: 0x7f02007b
			public const int textfield_active = 2130837627;
			
			// aapt resource value: 0x7f02007c
			public const int textfield_inactive = 2130837628;
			
			// aapt resource value: 0x7f02007d
			public const int time = 2130837629;
			
			// aapt resource value: 0x7f0200cc
			public const int time_icon = 2130837708;
			
			// aapt resource value: 0x7f0200cd
			public const int TimerBackground = 2130837709;
			
			// aapt resource value: 0x7f0200ce
			public const int top_shadow = 2130837710;
			
			// aapt resource value: 0x7f02007e
			public const int totalbar = 2130837630;
			
			// aapt resource value: 0x7f02007f
			public const int triangle = 2130837631;
			
			// aapt resource value: 0x7f0200cf
			public const int twitter_icon = 2130837711;
			
			// aapt resource value: 0x7f020080
			public const int upbtn = 2130837632;
			
			// aapt resource value: 0x7f0200d0
			public const int vkont_icon = 2130837712;
			
			// aapt resource value: 0x7f020081
			public const int whitebar = 2130837633;
		}
		
		public class Id {
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
			
			// aapt resource value: 0x7f050005
			public const int contentFrame = 2131034117;
			
			// aapt resource value: 0x7f050004
			public const int hybrid = 2131034116;
			
			// aapt resource value: 0x7f050000
			public const int none = 2131034112;
			
			// aapt resource value: 0x7f050001
			public const int normal = 2131034113;
			
			// aapt resource value: 0x7f050002
			public const int satellite = 2131034114;
			
			// aapt resource value: 0x7f050003
			public const int terrain = 2131034115;
		}
		
		public class Layout {
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
			
			// aapt resource value: 0x7f030000
			public const int zxingscanneractivitylayout = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int zxingscannerfragmentlayout = 2130903041;
		}
		
		public class String {
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
			
			// aapt resource value: 0x7f060010
			public const int auth_client_needs_enabling_title = 2131099664;
			
			// aapt resource value: 0x7f060011
			public const int auth_client_needs_installation_title = 2131099665;
			
			// aapt resource value: 0x7f060012
			public const int auth_client_needs_update_title = 2131099666;
			
			// aapt resource value: 0x7f060013
			public const int auth_client_play_services_err_notification_msg = 2131099667;
			
			// aapt resource value: 0x7f060014
			public const int auth_client_requested_by_msg = 2131099668;
			
			// aapt resource value: 0x7f06000f
			public const int auth_client_using_bad_version_title = 2131099663;
			
			// aapt resource value: 0x7f060006
			public const int common_google_play_services_enable_button = 2131099654;
			
			// aapt resource value: 0x7f060005
			public const int common_google_play_services_enable_text = 2131099653;
			
			// aapt resource value: 0x7f060004
			public const int common_google_play_services_enable_title = 2131099652;
			
			// aapt resource value: 0x7f060003
			public const int common_google_play_services_install_button = 2131099651;
			
			// aapt resource value: 0x7f060001
			public const int common_google_play_services_install_text_phone = 2131099649;
			
			// aapt resource value: 0x7f060002
			public const int common_google_play_services_install_text_tablet = 2131099650;
			
			// aapt resource value: 0x7f060000
			public const int common_google_play_services_install_title = 2131099648;
			
			// aapt resource value: 0x7f060009
			public const int common_google_play_services_unknown_issue = 2131099657;
			
			// aapt resource value: 0x7f06000b
			public const int common_google_play_services_unsupported_text = 2131099659;
			
			// aapt resource value: 0x7f06000a
			public const int common_google_play_services_unsupported_title = 2131099658;
			
			// aapt resource value: 0x7f06000c
			public const int common_google_play_services_update_button = 2131099660;
			
			// aapt resource value: 0x7f060008
			public const int common_google_play_services_update_text = 2131099656;
			
			// aapt resource value: 0x7f060007
			public const int common_google_play_services_update_title = 2131099655;
			
			// aapt resource value: 0x7f06000d
			public const int common_signin_button_text = 2131099661;
			
			// aapt resource value: 0x7f06000e
			public const int common_signin_button_text_long = 2131099662;
		}
		
		public class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
			
			// aapt resource value: 0x7f070010
			public const int AlertButtonStyle = 2131165200;
			
			// aapt resource value: 0x7f07000f
			public const int AlertDialog = 2131165199;
			
			// aapt resource value: 0x7f07000a
			public const int ButtonStyle = 2131165194;
			
			// aapt resource value: 0x7f07000c
			public const int EditTextStyle = 2131165196;
			
			// aapt resource value: 0x7f070007
			public const int RatingBarStyle = 2131165191;
			
			// aapt resource value: 0x7f070008
			public const int RatingBarStyleBig = 2131165192;
			
			// aapt resource value: 0x7f070009
			public const int RatingButtonStyle = 2131165193;
			
			// aapt resource value: 0x7f07000d
			public const int TabStyle = 2131165197;
			
			// aapt resource value: 0x7f070002
			public const int TextAppearance = 2131165186;
			
			// aapt resource value: 0x7f070004
			public const int TextAppearance_Bold = 2131165188;
			
			// aapt resource value: 0x7f070003
			public const int TextAppearance_Medium = 2131165187;
			
			// aapt resource value: 0x7f07000b
			public const int TextViewStyle = 2131165195;
			
			// aapt resource value: 0x7f070006
			public const int Theme_Veltenex = 2131165190;
			
			// aapt resource value: 0x7f07000e
			public const int Theme_Veltenex_AlertDialog = 2131165198;
			
			// aapt resource value: 0x7f070001
			public const int Theme_Veltenex_AlertDialog_Base = 2131165185;
			
			// aapt resource value: 0x7f070000
			public const int Theme_Veltenex_Base = 2131165184;
			
			// aapt resource value: 0x7f070005
			public const int Theme_Veltenex_Splash = 2131165189;
			
			// aapt resource value: 0x7f070011
			public const int ToggleButton = 2131165201;
		}
		
		public class Styleable {
			
			static Styleable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
			
			public static int[] MapAttrs = new int[] {
					2130771968,
					2130771969,
					2130771970,
					2130771971,
					2130771972,
					2130771973,
					2130771974,
					2130771975,
					2130771976,
					2130771977,
					2130771978,
					2130771979,
					2130771980,
					2130771981};
			
			// aapt resource value: 1
			public const int MapAttrs_cameraBearing = 1;
			
			// aapt resource value: 2
			public const int MapAttrs_cameraTargetLat = 2;
			
			// aapt resource value: 3
			public const int MapAttrs_cameraTargetLng = 3;
			
			// aapt resource value: 4
			public const int MapAttrs_cameraTilt = 4;
			
			// aapt resource value: 5
			public const int MapAttrs_cameraZoom = 5;
			
			// aapt resource value: 0
			public const int MapAttrs_mapType = 0;
			
			// aapt resource value: 6
			public const int MapAttrs_uiCompass = 6;
			
			// aapt resource value: 7
			public const int MapAttrs_uiRotateGestures = 7;
			
			// aapt resource value: 8
			public const int MapAttrs_uiScrollGestures = 8;
			
			// aapt resource value: 9
			public const int MapAttrs_uiTiltGestures = 9;
			
			// aapt resource value: 10
			public const int MapAttrs_uiZoomControls = 10;
			
			// aapt resource value: 11
			public const int MapAttrs_uiZoomGestures = 11;
			
			// aapt resource value: 12
			public const int MapAttrs_useViewLifecycle = 12;
			
			// aapt resource value: 13
			public const int MapAttrs_zOrderOnTop = 13;
		}
	}
}
#pragma warning restore 1591
