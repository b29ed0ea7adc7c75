#pragma warning disable 1591

namespace ZalleTo.Droid {
    
    
    public partial class Resource {
        
        public class String {
            

            // aapt resource value: 0x7f0f0017
            public const int abc_action_bar_home_description = 2131689495;

            // aapt resource value: 0x7f0f0018
            public const int abc_action_bar_up_description = 2131689496;

            // aapt resource value: 0x7f0f0019
            public const int abc_action_menu_overflow_description = 2131689497;

            // aapt resource value: 0x7f0f001a
            public const int abc_action_mode_done = 2131689498;

            // aapt resource value: 0x7f0f001c
            public const int abc_activitychooserview_choose_application = 2131689500;

            // aapt resource value: 0x7f0f001b
            public const int abc_activity_chooser_view_see_all = 2131689499;

            // aapt resource value: 0x7f0f001d
            public const int abc_capital_off = 2131689501;

            // aapt resource value: 0x7f0f001e
            public const int abc_capital_on = 2131689502;

            // aapt resource value: 0x7f0f001f
            public const int abc_font_family_body_1_material = 2131689503;

            // aapt resource value: 0x7f0f0020
            public const int abc_font_family_body_2_material = 2131689504;

            // aapt resource value: 0x7f0f0021
            public const int abc_font_family_button_material = 2131689505;

            // aapt resource value: 0x7f0f0022
            public const int abc_font_family_caption_material = 2131689506;

            // aapt resource value: 0x7f0f0023
            public const int abc_font_family_display_1_material = 2131689507;

            // aapt resource value: 0x7f0f0024
            public const int abc_font_family_display_2_material = 2131689508;

            // aapt resource value: 0x7f0f0025
            public const int abc_font_family_display_3_material = 2131689509;

            // aapt resource value: 0x7f0f0026
            public const int abc_font_family_display_4_material = 2131689510;

            // aapt resource value: 0x7f0f0027
            public const int abc_font_family_headline_material = 2131689511;

            // aapt resource value: 0x7f0f0028
            public const int abc_font_family_menu_material = 2131689512;

            // aapt resource value: 0x7f0f0029
            public const int abc_font_family_subhead_material = 2131689513;

            // aapt resource value: 0x7f0f002a
            public const int abc_font_family_title_material = 2131689514;

            // aapt resource value: 0x7f0f002b
            public const int abc_menu_alt_shortcut_label = 2131689515;

            // aapt resource value: 0x7f0f002c
            public const int abc_menu_ctrl_shortcut_label = 2131689516;

            // aapt resource value: 0x7f0f002d
            public const int abc_menu_delete_shortcut_label = 2131689517;

            // aapt resource value: 0x7f0f002e
            public const int abc_menu_enter_shortcut_label = 2131689518;

            // aapt resource value: 0x7f0f002f
            public const int abc_menu_function_shortcut_label = 2131689519;

            // aapt resource value: 0x7f0f0030
            public const int abc_menu_meta_shortcut_label = 2131689520;

            // aapt resource value: 0x7f0f0031
            public const int abc_menu_shift_shortcut_label = 2131689521;

            // aapt resource value: 0x7f0f0032
            public const int abc_menu_space_shortcut_label = 2131689522;

            // aapt resource value: 0x7f0f0033
            public const int abc_menu_sym_shortcut_label = 2131689523;

            // aapt resource value: 0x7f0f0034
            public const int abc_prepend_shortcut_label = 2131689524;

            // aapt resource value: 0x7f0f0036
            public const int abc_searchview_description_clear = 2131689526;

            // aapt resource value: 0x7f0f0037
            public const int abc_searchview_description_query = 2131689527;

            // aapt resource value: 0x7f0f0038
            public const int abc_searchview_description_search = 2131689528;

            // aapt resource value: 0x7f0f0039
            public const int abc_searchview_description_submit = 2131689529;

            // aapt resource value: 0x7f0f003a
            public const int abc_searchview_description_voice = 2131689530;

            // aapt resource value: 0x7f0f0035
            public const int abc_search_hint = 2131689525;

            // aapt resource value: 0x7f0f003b
            public const int abc_shareactionprovider_share_with = 2131689531;

            // aapt resource value: 0x7f0f003c
            public const int abc_shareactionprovider_share_with_application = 2131689532;

            // aapt resource value: 0x7f0f003d
            public const int abc_toolbar_collapse_description = 2131689533;

            // aapt resource value: 0x7f0f003e
            public const int access_camera_title = 2131689534;

            // aapt resource value: 0x7f0f003f
            public const int access_crop_photo = 2131689535;

            // aapt resource value: 0x7f0f0040
            public const int access_flash = 2131689536;

            // aapt resource value: 0x7f0f0041
            public const int access_shutter = 2131689537;

            // aapt resource value: 0x7f0f0042
            public const int account_active = 2131689538;

            // aapt resource value: 0x7f0f0043
            public const int account_billing = 2131689539;

            // aapt resource value: 0x7f0f0045
            public const int account_cancelled = 2131689541;

            // aapt resource value: 0x7f0f0044
            public const int account_cancel_subscription = 2131689540;

            // aapt resource value: 0x7f0f0046
            public const int account_email_address = 2131689542;

            // aapt resource value: 0x7f0f0047
            public const int account_ended_on = 2131689543;

            // aapt resource value: 0x7f0f0048
            public const int account_ends_on = 2131689544;

            // aapt resource value: 0x7f0f0049
            public const int account_manage_billing = 2131689545;

            // aapt resource value: 0x7f0f004a
            public const int account_syvilin_id = 2131689546;

            // aapt resource value: 0x7f0f004b
            public const int account_no_sub = 2131689547;

            // aapt resource value: 0x7f0f004c
            public const int account_off = 2131689548;

            // aapt resource value: 0x7f0f004d
            public const int account_on = 2131689549;

            // aapt resource value: 0x7f0f004e
            public const int account_renews = 2131689550;

            // aapt resource value: 0x7f0f004f
            public const int account_restore_subscription = 2131689551;

            // aapt resource value: 0x7f0f0050
            public const int account_status = 2131689552;

            // aapt resource value: 0x7f0f0051
            public const int account_step_by_step = 2131689553;

            // aapt resource value: 0x7f0f0052
            public const int account_step_by_step_access = 2131689554;

            // aapt resource value: 0x7f0f0053
            public const int all_topics = 2131689555;

            // aapt resource value: 0x7f0f0054
            public const int annual = 2131689556;

            // aapt resource value: 0x7f0f0056
            public const int appbar_scrolling_view_behavior = 2131689558;

            // aapt resource value: 0x7f0f0000
            public const int ApplicationName = 2131689472;

            // aapt resource value: 0x7f0f0055
            public const int app_name = 2131689557;

            // aapt resource value: 0x7f0f0057
            public const int bottom_sheet_behavior = 2131689559;

            // aapt resource value: 0x7f0f0058
            public const int camera_permission_denied = 2131689560;

            // aapt resource value: 0x7f0f0059
            public const int camera_permission_denied_title = 2131689561;

            // aapt resource value: 0x7f0f005a
            public const int cancel = 2131689562;

            // aapt resource value: 0x7f0f005b
            public const int cancel_subscription = 2131689563;

            // aapt resource value: 0x7f0f005c
            public const int cancel_subscription_error = 2131689564;

            // aapt resource value: 0x7f0f005d
            public const int cancel_subscription_success = 2131689565;

            // aapt resource value: 0x7f0f0001
            public const int CaptureFailed = 2131689473;

            // aapt resource value: 0x7f0f005e
            public const int character_counter_content_description = 2131689566;

            // aapt resource value: 0x7f0f005f
            public const int character_counter_pattern = 2131689567;

            // aapt resource value: 0x7f0f0060
            public const int closeDrawer = 2131689568;

            // aapt resource value: 0x7f0f0078
            public const int common_google_play_services_enable_button = 2131689592;

            // aapt resource value: 0x7f0f0079
            public const int common_google_play_services_enable_text = 2131689593;

            // aapt resource value: 0x7f0f007a
            public const int common_google_play_services_enable_title = 2131689594;

            // aapt resource value: 0x7f0f007b
            public const int common_google_play_services_install_button = 2131689595;

            // aapt resource value: 0x7f0f007c
            public const int common_google_play_services_install_text = 2131689596;

            // aapt resource value: 0x7f0f007d
            public const int common_google_play_services_install_title = 2131689597;

            // aapt resource value: 0x7f0f007e
            public const int common_google_play_services_notification_channel_name = 2131689598;

            // aapt resource value: 0x7f0f007f
            public const int common_google_play_services_notification_ticker = 2131689599;

            // aapt resource value: 0x7f0f0080
            public const int common_google_play_services_unknown_issue = 2131689600;

            // aapt resource value: 0x7f0f0081
            public const int common_google_play_services_unsupported_text = 2131689601;

            // aapt resource value: 0x7f0f0082
            public const int common_google_play_services_update_button = 2131689602;

            // aapt resource value: 0x7f0f0083
            public const int common_google_play_services_update_text = 2131689603;

            // aapt resource value: 0x7f0f0084
            public const int common_google_play_services_update_title = 2131689604;

            // aapt resource value: 0x7f0f0085
            public const int common_google_play_services_updating_text = 2131689605;

            // aapt resource value: 0x7f0f0086
            public const int common_google_play_services_wear_update_text = 2131689606;

            // aapt resource value: 0x7f0f0087
            public const int common_open_on_phone = 2131689607;

            // aapt resource value: 0x7f0f0088
            public const int common_signin_button_text = 2131689608;

            // aapt resource value: 0x7f0f0089
            public const int common_signin_button_text_long = 2131689609;

            // aapt resource value: 0x7f0f0061
            public const int com_facebook_device_auth_instructions = 2131689569;

            // aapt resource value: 0x7f0f0062
            public const int com_facebook_image_download_unknown_error = 2131689570;

            // aapt resource value: 0x7f0f0063
            public const int com_facebook_internet_permission_error_message = 2131689571;

            // aapt resource value: 0x7f0f0064
            public const int com_facebook_internet_permission_error_title = 2131689572;

            // aapt resource value: 0x7f0f0065
            public const int com_facebook_like_button_liked = 2131689573;

            // aapt resource value: 0x7f0f0066
            public const int com_facebook_like_button_not_liked = 2131689574;

            // aapt resource value: 0x7f0f0067
            public const int com_facebook_loading = 2131689575;

            // aapt resource value: 0x7f0f0068
            public const int com_facebook_loginview_cancel_action = 2131689576;

            // aapt resource value: 0x7f0f006e
            public const int com_facebook_loginview_logged_in_as = 2131689582;

            // aapt resource value: 0x7f0f006f
            public const int com_facebook_loginview_logged_in_using_facebook = 2131689583;

            // aapt resource value: 0x7f0f0069
            public const int com_facebook_loginview_log_in_button = 2131689577;

            // aapt resource value: 0x7f0f006a
            public const int com_facebook_loginview_log_in_button_continue = 2131689578;

            // aapt resource value: 0x7f0f006b
            public const int com_facebook_loginview_log_in_button_long = 2131689579;

            // aapt resource value: 0x7f0f006c
            public const int com_facebook_loginview_log_out_action = 2131689580;

            // aapt resource value: 0x7f0f006d
            public const int com_facebook_loginview_log_out_button = 2131689581;

            // aapt resource value: 0x7f0f0070
            public const int com_facebook_send_button_text = 2131689584;

            // aapt resource value: 0x7f0f0071
            public const int com_facebook_share_button_text = 2131689585;

            // aapt resource value: 0x7f0f0072
            public const int com_facebook_smart_device_instructions = 2131689586;

            // aapt resource value: 0x7f0f0073
            public const int com_facebook_smart_device_instructions_or = 2131689587;

            // aapt resource value: 0x7f0f0074
            public const int com_facebook_smart_login_confirmation_cancel = 2131689588;

            // aapt resource value: 0x7f0f0075
            public const int com_facebook_smart_login_confirmation_continue_as = 2131689589;

            // aapt resource value: 0x7f0f0076
            public const int com_facebook_smart_login_confirmation_title = 2131689590;

            // aapt resource value: 0x7f0f0077
            public const int com_facebook_tooltip_default = 2131689591;

            // aapt resource value: 0x7f0f008a
            public const int confirm_new_email = 2131689610;

            // aapt resource value: 0x7f0f008b
            public const int confirm_password = 2131689611;

            // aapt resource value: 0x7f0f008c
            public const int create_account_button = 2131689612;

            // aapt resource value: 0x7f0f008d
            public const int create_account_legal_blurb = 2131689613;

            // aapt resource value: 0x7f0f008e
            public const int create_account_link = 2131689614;

            // aapt resource value: 0x7f0f008f
            public const int create_account_subtitle = 2131689615;

            // aapt resource value: 0x7f0f0090
            public const int create_account_title = 2131689616;

            // aapt resource value: 0x7f0f0091
            public const int current_email = 2131689617;

            // aapt resource value: 0x7f0f0092
            public const int current_password = 2131689618;

            // aapt resource value: 0x7f0f0093
            public const int done = 2131689619;

            // aapt resource value: 0x7f0f0094
            public const int editor_didyoumean = 2131689620;

            // aapt resource value: 0x7f0f0095
            public const int editor_placeholder = 2131689621;

            // aapt resource value: 0x7f0f0002
            public const int EmailDuplicate = 2131689474;

            // aapt resource value: 0x7f0f0003
            public const int EmailInvalid = 2131689475;

            // aapt resource value: 0x7f0f0004
            public const int EmailLength = 2131689476;

            // aapt resource value: 0x7f0f0005
            public const int EmailSyvilin = 2131689477;

            // aapt resource value: 0x7f0f0096
            public const int email_changed = 2131689622;

            // aapt resource value: 0x7f0f0097
            public const int emptyToolbarTitle = 2131689623;

            // aapt resource value: 0x7f0f0098
            public const int ended_on = 2131689624;

            // aapt resource value: 0x7f0f0099
            public const int ends_on = 2131689625;

            // aapt resource value: 0x7f0f009b
            public const int error_ad_unavailable = 2131689627;

            // aapt resource value: 0x7f0f009c
            public const int error_already_owned = 2131689628;

            // aapt resource value: 0x7f0f009e
            public const int error_badocr = 2131689630;

            // aapt resource value: 0x7f0f009d
            public const int error_bad_payment = 2131689629;

            // aapt resource value: 0x7f0f009f
            public const int error_camerainaccessible = 2131689631;

            // aapt resource value: 0x7f0f00a0
            public const int error_camerainaccessible2 = 2131689632;

            // aapt resource value: 0x7f0f00a1
            public const int error_camerapermission = 2131689633;

            // aapt resource value: 0x7f0f00a2
            public const int error_cantfocus = 2131689634;

            // aapt resource value: 0x7f0f00a3
            public const int error_capturesession = 2131689635;

            // aapt resource value: 0x7f0f00a4
            public const int error_developer = 2131689636;

            // aapt resource value: 0x7f0f00a5
            public const int error_email_invalid = 2131689637;

            // aapt resource value: 0x7f0f00a6
            public const int error_email_is_facebook = 2131689638;

            // aapt resource value: 0x7f0f00a7
            public const int error_email_not_found = 2131689639;

            // aapt resource value: 0x7f0f00a8
            public const int error_email_taken = 2131689640;

            // aapt resource value: 0x7f0f00a9
            public const int error_email_unchanged = 2131689641;

            // aapt resource value: 0x7f0f00aa
            public const int error_empty_current_password = 2131689642;

            // aapt resource value: 0x7f0f00ab
            public const int error_empty_email = 2131689643;

            // aapt resource value: 0x7f0f00ac
            public const int error_empty_new_password = 2131689644;

            // aapt resource value: 0x7f0f00ad
            public const int error_examples = 2131689645;

            // aapt resource value: 0x7f0f00af
            public const int error_facebooksignin = 2131689647;

            // aapt resource value: 0x7f0f00ae
            public const int error_facebook_cancel = 2131689646;

            // aapt resource value: 0x7f0f00b0
            public const int error_feature_unavailable = 2131689648;

            // aapt resource value: 0x7f0f00b1
            public const int error_file_upload = 2131689649;

            // aapt resource value: 0x7f0f00b2
            public const int error_general = 2131689650;

            // aapt resource value: 0x7f0f00b3
            public const int error_generic = 2131689651;

            // aapt resource value: 0x7f0f00b4
            public const int error_glossary = 2131689652;

            // aapt resource value: 0x7f0f00b5
            public const int error_google_connect = 2131689653;

            // aapt resource value: 0x7f0f00b6
            public const int error_google_play_unavailable = 2131689654;

            // aapt resource value: 0x7f0f00b7
            public const int error_graph = 2131689655;

            // aapt resource value: 0x7f0f00b8
            public const int error_invalid_current_password = 2131689656;

            // aapt resource value: 0x7f0f00b9
            public const int error_invalid_new_password = 2131689657;

            // aapt resource value: 0x7f0f00ba
            public const int error_invalid_product = 2131689658;

            // aapt resource value: 0x7f0f00bb
            public const int error_missing_rating = 2131689659;

            // aapt resource value: 0x7f0f00bc
            public const int error_missing_survey = 2131689660;

            // aapt resource value: 0x7f0f00bd
            public const int error_mw_subscription_fail = 2131689661;

            // aapt resource value: 0x7f0f00bf
            public const int error_nocameras = 2131689663;

            // aapt resource value: 0x7f0f00c0
            public const int error_nooutputformat = 2131689664;

            // aapt resource value: 0x7f0f00c1
            public const int error_noproducts = 2131689665;

            // aapt resource value: 0x7f0f00c2
            public const int error_not_owned = 2131689666;

            // aapt resource value: 0x7f0f00be
            public const int error_no_google_account = 2131689662;

            // aapt resource value: 0x7f0f00c3
            public const int error_password_empty = 2131689667;

            // aapt resource value: 0x7f0f00c4
            public const int error_password_incorrect = 2131689668;

            // aapt resource value: 0x7f0f00c5
            public const int error_password_invalid = 2131689669;

            // aapt resource value: 0x7f0f00c6
            public const int error_password_mismatch = 2131689670;

            // aapt resource value: 0x7f0f00c7
            public const int error_password_outdated = 2131689671;

            // aapt resource value: 0x7f0f00c8
            public const int error_password_outdated_title = 2131689672;

            // aapt resource value: 0x7f0f00c9
            public const int error_password_short = 2131689673;

            // aapt resource value: 0x7f0f00ca
            public const int error_password_simple = 2131689674;

            // aapt resource value: 0x7f0f00cb
            public const int error_signinup_generic = 2131689675;

            // aapt resource value: 0x7f0f009a
            public const int error_SubscriptionUsed = 2131689626;

            // aapt resource value: 0x7f0f00cc
            public const int error_subscription_exists = 2131689676;

            // aapt resource value: 0x7f0f00cd
            public const int error_upgrade_type_ios = 2131689677;

            // aapt resource value: 0x7f0f00ce
            public const int error_upgrade_type_web = 2131689678;

            // aapt resource value: 0x7f0f00cf
            public const int error_user_canceled = 2131689679;

            // aapt resource value: 0x7f0f00d0
            public const int error_user_session_expired = 2131689680;

            // aapt resource value: 0x7f0f00d1
            public const int event_billingerror = 2131689681;

            // aapt resource value: 0x7f0f00d2
            public const int event_buyerror = 2131689682;

            // aapt resource value: 0x7f0f00d3
            public const int event_captured = 2131689683;

            // aapt resource value: 0x7f0f00d4
            public const int event_focused = 2131689684;

            // aapt resource value: 0x7f0f00d5
            public const int event_inventoryerror = 2131689685;

            // aapt resource value: 0x7f0f00d6
            public const int event_productpurchased = 2131689686;

            // aapt resource value: 0x7f0f00d7
            public const int event_purchaseerror = 2131689687;

            // aapt resource value: 0x7f0f00d8
            public const int event_purchasefailed = 2131689688;

            // aapt resource value: 0x7f0f00d9
            public const int event_usercanceled = 2131689689;

            // aapt resource value: 0x7f0f00da
            public const int fab_transformation_scrim_behavior = 2131689690;

            // aapt resource value: 0x7f0f00db
            public const int fab_transformation_sheet_behavior = 2131689691;

            // aapt resource value: 0x7f0f00dc
            public const int facebook_app_id = 2131689692;

            // aapt resource value: 0x7f0f00dd
            public const int facebook_login = 2131689693;

            // aapt resource value: 0x7f0f00de
            public const int facebook_no_email = 2131689694;

            // aapt resource value: 0x7f0f00df
            public const int fb_app_id = 2131689695;

            // aapt resource value: 0x7f0f00e0
            public const int fb_login_protocol_scheme = 2131689696;

            // aapt resource value: 0x7f0f00e1
            public const int force_signup_message = 2131689697;

            // aapt resource value: 0x7f0f0006
            public const int ForgotPassword = 2131689478;

            // aapt resource value: 0x7f0f00e2
            public const int forgot_password = 2131689698;

            // aapt resource value: 0x7f0f00e3
            public const int forgot_password_directions = 2131689699;

            // aapt resource value: 0x7f0f00e4
            public const int forgot_password_success = 2131689700;

            // aapt resource value: 0x7f0f00e5
            public const int free = 2131689701;

            // aapt resource value: 0x7f0f00e6
            public const int general_today = 2131689702;

            // aapt resource value: 0x7f0f00e7
            public const int glossary = 2131689703;

            // aapt resource value: 0x7f0f00e8
            public const int go = 2131689704;

            // aapt resource value: 0x7f0f00ea
            public const int google_login = 2131689706;

            // aapt resource value: 0x7f0f00e9
            public const int go_back = 2131689705;

            // aapt resource value: 0x7f0f00eb
            public const int graphing_calculator = 2131689707;

            // aapt resource value: 0x7f0f00ec
            public const int have_account_link = 2131689708;

            // aapt resource value: 0x7f0f0007
            public const int Hello = 2131689479;

            // aapt resource value: 0x7f0f00ed
            public const int hide_bottom_view_on_scroll_behavior = 2131689709;

            // aapt resource value: 0x7f0f00ee
            public const int hint_comment = 2131689710;

            // aapt resource value: 0x7f0f00ef
            public const int hint_create_password = 2131689711;

            // aapt resource value: 0x7f0f00f0
            public const int hint_email = 2131689712;

            // aapt resource value: 0x7f0f00f1
            public const int hint_login_password = 2131689713;

            // aapt resource value: 0x7f0f00f2
            public const int hint_suggestion = 2131689714;

            // aapt resource value: 0x7f0f0008
            public const int IDontSeeWhatINeed = 2131689480;

            // aapt resource value: 0x7f0f00f3
            public const int insert = 2131689715;

            // aapt resource value: 0x7f0f00f4
            public const int interstitial_ad_callout = 2131689716;

            // aapt resource value: 0x7f0f00f5
            public const int invalid_about_option = 2131689717;

            // aapt resource value: 0x7f0f00f6
            public const int learn_more_tutoring = 2131689718;

            // aapt resource value: 0x7f0f00f7
            public const int loading_please_wait = 2131689719;

            // aapt resource value: 0x7f0f0009
            public const int LoginCanceled = 2131689481;

            // aapt resource value: 0x7f0f000a
            public const int LoginFacebook = 2131689482;

            // aapt resource value: 0x7f0f000b
            public const int LoginFacebookFailed = 2131689483;

            // aapt resource value: 0x7f0f000c
            public const int LoginFacebookFailedError = 2131689484;

            // aapt resource value: 0x7f0f000d
            public const int LoginFailed = 2131689485;

            // aapt resource value: 0x7f0f000e
            public const int LoginFailedError = 2131689486;

            // aapt resource value: 0x7f0f000f
            public const int LoginGoogleFailed = 2131689487;

            // aapt resource value: 0x7f0f00f8
            public const int login_success = 2131689720;

            // aapt resource value: 0x7f0f00f9
            public const int logout_success = 2131689721;

            // aapt resource value: 0x7f0f00fa
            public const int mathpix_crop_label = 2131689722;

            // aapt resource value: 0x7f0f00fb
            public const int mathpix_error = 2131689723;

            // aapt resource value: 0x7f0f00fc
            public const int menu_about = 2131689724;

            // aapt resource value: 0x7f0f00fd
            public const int menu_account = 2131689725;

            // aapt resource value: 0x7f0f00fe
            public const int menu_email = 2131689726;

            // aapt resource value: 0x7f0f00ff
            public const int menu_environment = 2131689727;

            // aapt resource value: 0x7f0f0100
            public const int menu_examples = 2131689728;

            // aapt resource value: 0x7f0f0101
            public const int menu_help = 2131689729;

            // aapt resource value: 0x7f0f0102
            public const int menu_help_short = 2131689730;

            // aapt resource value: 0x7f0f0103
            public const int menu_mock = 2131689731;

            // aapt resource value: 0x7f0f0104
            public const int menu_password = 2131689732;

            // aapt resource value: 0x7f0f0105
            public const int menu_privacy = 2131689733;

            // aapt resource value: 0x7f0f0106
            public const int menu_rateus = 2131689734;

            // aapt resource value: 0x7f0f0108
            public const int menu_signin = 2131689736;

            // aapt resource value: 0x7f0f0109
            public const int menu_signout = 2131689737;

            // aapt resource value: 0x7f0f0107
            public const int menu_sign_in = 2131689735;

            // aapt resource value: 0x7f0f010a
            public const int menu_subscription = 2131689738;

            // aapt resource value: 0x7f0f010b
            public const int menu_terms = 2131689739;

            // aapt resource value: 0x7f0f010c
            public const int menu_upgrade = 2131689740;

            // aapt resource value: 0x7f0f010d
            public const int messenger_send_button_text = 2131689741;

            // aapt resource value: 0x7f0f010e
            public const int monthly = 2131689742;

            // aapt resource value: 0x7f0f0010
            public const int MoreTopics = 2131689488;

            // aapt resource value: 0x7f0f010f
            public const int mr_button_content_description = 2131689743;

            // aapt resource value: 0x7f0f0110
            public const int mr_cast_button_connected = 2131689744;

            // aapt resource value: 0x7f0f0111
            public const int mr_cast_button_connecting = 2131689745;

            // aapt resource value: 0x7f0f0112
            public const int mr_cast_button_disconnected = 2131689746;

            // aapt resource value: 0x7f0f0113
            public const int mr_cast_dialog_title_view_placeholder = 2131689747;

            // aapt resource value: 0x7f0f0114
            public const int mr_chooser_searching = 2131689748;

            // aapt resource value: 0x7f0f0115
            public const int mr_chooser_title = 2131689749;

            // aapt resource value: 0x7f0f0116
            public const int mr_controller_album_art = 2131689750;

            // aapt resource value: 0x7f0f0117
            public const int mr_controller_casting_screen = 2131689751;

            // aapt resource value: 0x7f0f0118
            public const int mr_controller_close_description = 2131689752;

            // aapt resource value: 0x7f0f0119
            public const int mr_controller_collapse_group = 2131689753;

            // aapt resource value: 0x7f0f011a
            public const int mr_controller_disconnect = 2131689754;

            // aapt resource value: 0x7f0f011b
            public const int mr_controller_expand_group = 2131689755;

            // aapt resource value: 0x7f0f011c
            public const int mr_controller_no_info_available = 2131689756;

            // aapt resource value: 0x7f0f011d
            public const int mr_controller_no_media_selected = 2131689757;

            // aapt resource value: 0x7f0f011e
            public const int mr_controller_pause = 2131689758;

            // aapt resource value: 0x7f0f011f
            public const int mr_controller_play = 2131689759;

            // aapt resource value: 0x7f0f0120
            public const int mr_controller_stop = 2131689760;

            // aapt resource value: 0x7f0f0121
            public const int mr_controller_stop_casting = 2131689761;

            // aapt resource value: 0x7f0f0122
            public const int mr_controller_volume_slider = 2131689762;

            // aapt resource value: 0x7f0f0123
            public const int mr_dialog_device_header = 2131689763;

            // aapt resource value: 0x7f0f0124
            public const int mr_dialog_route_header = 2131689764;

            // aapt resource value: 0x7f0f0125
            public const int mr_system_route_name = 2131689765;

            // aapt resource value: 0x7f0f0126
            public const int mr_user_route_category_name = 2131689766;

            // aapt resource value: 0x7f0f0127
            public const int mtrl_chip_close_icon_content_description = 2131689767;

            // aapt resource value: 0x7f0f0128
            public const int mw_airplane = 2131689768;

            // aapt resource value: 0x7f0f0129
            public const int mw_alert = 2131689769;

            // aapt resource value: 0x7f0f012a
            public const int mw_answer = 2131689770;

            // aapt resource value: 0x7f0f012b
            public const int mw_camera = 2131689771;

            // aapt resource value: 0x7f0f012c
            public const int mw_cap = 2131689772;

            // aapt resource value: 0x7f0f012d
            public const int mw_check = 2131689773;

            // aapt resource value: 0x7f0f012e
            public const int mw_chevron_left = 2131689774;

            // aapt resource value: 0x7f0f012f
            public const int mw_chevron_right = 2131689775;

            // aapt resource value: 0x7f0f0130
            public const int mw_circle_check = 2131689776;

            // aapt resource value: 0x7f0f0131
            public const int mw_circle_slash = 2131689777;

            // aapt resource value: 0x7f0f0132
            public const int mw_clock = 2131689778;

            // aapt resource value: 0x7f0f0133
            public const int mw_erase = 2131689779;

            // aapt resource value: 0x7f0f0134
            public const int mw_facebook = 2131689780;

            // aapt resource value: 0x7f0f0135
            public const int mw_facebook_box = 2131689781;

            // aapt resource value: 0x7f0f0136
            public const int mw_flash_off = 2131689782;

            // aapt resource value: 0x7f0f0137
            public const int mw_flash_on = 2131689783;

            // aapt resource value: 0x7f0f0138
            public const int mw_google = 2131689784;

            // aapt resource value: 0x7f0f0139
            public const int mw_info = 2131689785;

            // aapt resource value: 0x7f0f013a
            public const int mw_linkedin = 2131689786;

            // aapt resource value: 0x7f0f013b
            public const int mw_lock = 2131689787;

            // aapt resource value: 0x7f0f013c
            public const int mw_pinterest = 2131689788;

            // aapt resource value: 0x7f0f013d
            public const int mw_plus = 2131689789;

            // aapt resource value: 0x7f0f013e
            public const int mw_refresh = 2131689790;

            // aapt resource value: 0x7f0f013f
            public const int mw_reset = 2131689791;

            // aapt resource value: 0x7f0f0140
            public const int mw_search = 2131689792;

            // aapt resource value: 0x7f0f0141
            public const int mw_share = 2131689793;

            // aapt resource value: 0x7f0f0142
            public const int mw_shutter = 2131689794;

            // aapt resource value: 0x7f0f0143
            public const int mw_star_fill = 2131689795;

            // aapt resource value: 0x7f0f0144
            public const int mw_star_stroke = 2131689796;

            // aapt resource value: 0x7f0f0145
            public const int mw_take_picture = 2131689797;

            // aapt resource value: 0x7f0f0146
            public const int mw_upload = 2131689798;

            // aapt resource value: 0x7f0f0147
            public const int mw_user = 2131689799;

            // aapt resource value: 0x7f0f0148
            public const int mw_user_cap = 2131689800;

            // aapt resource value: 0x7f0f0149
            public const int mw_zoom_in = 2131689801;

            // aapt resource value: 0x7f0f014a
            public const int mw_zoom_out = 2131689802;

            // aapt resource value: 0x7f0f014b
            public const int new_email = 2131689803;

            // aapt resource value: 0x7f0f014c
            public const int new_password = 2131689804;

            // aapt resource value: 0x7f0f014d
            public const int no = 2131689805;

            // aapt resource value: 0x7f0f0152
            public const int notification_1 = 2131689810;

            // aapt resource value: 0x7f0f0153
            public const int notification_2 = 2131689811;

            // aapt resource value: 0x7f0f0154
            public const int notification_3 = 2131689812;

            // aapt resource value: 0x7f0f0155
            public const int notification_4 = 2131689813;

            // aapt resource value: 0x7f0f0156
            public const int notification_5 = 2131689814;

            // aapt resource value: 0x7f0f0157
            public const int notification_6 = 2131689815;

            // aapt resource value: 0x7f0f014e
            public const int no_connectivity = 2131689806;

            // aapt resource value: 0x7f0f014f
            public const int no_connectivity2 = 2131689807;

            // aapt resource value: 0x7f0f0150
            public const int no_internet = 2131689808;

            // aapt resource value: 0x7f0f0151
            public const int no_thanks = 2131689809;

            // aapt resource value: 0x7f0f0158
            public const int ocr_modal_msg = 2131689816;

            // aapt resource value: 0x7f0f0159
            public const int ocr_modal_title = 2131689817;

            // aapt resource value: 0x7f0f015a
            public const int ocr_tutorial_step1 = 2131689818;

            // aapt resource value: 0x7f0f015b
            public const int oh_no = 2131689819;

            // aapt resource value: 0x7f0f015c
            public const int ok = 2131689820;

            // aapt resource value: 0x7f0f015d
            public const int openDrawer = 2131689821;

            // aapt resource value: 0x7f0f015e
            public const int @or = 2131689822;

            // aapt resource value: 0x7f0f015f
            public const int password_changed = 2131689823;

            // aapt resource value: 0x7f0f0160
            public const int password_toggle_content_description = 2131689824;

            // aapt resource value: 0x7f0f0161
            public const int path_password_eye = 2131689825;

            // aapt resource value: 0x7f0f0162
            public const int path_password_eye_mask_strike_through = 2131689826;

            // aapt resource value: 0x7f0f0163
            public const int path_password_eye_mask_visible = 2131689827;

            // aapt resource value: 0x7f0f0164
            public const int path_password_strike_through = 2131689828;

            // aapt resource value: 0x7f0f0165
            public const int privacy_policy = 2131689829;

            // aapt resource value: 0x7f0f0166
            public const int privacy_policy_short = 2131689830;

            // aapt resource value: 0x7f0f0011
            public const int ProblemSaved = 2131689489;

            // aapt resource value: 0x7f0f0167
            public const int problem_solver = 2131689831;

            // aapt resource value: 0x7f0f0168
            public const int rate_solution_done = 2131689832;

            // aapt resource value: 0x7f0f0169
            public const int reenter_new_password = 2131689833;

            // aapt resource value: 0x7f0f016a
            public const int renews_on = 2131689834;

            // aapt resource value: 0x7f0f016b
            public const int restore_subscription = 2131689835;

            // aapt resource value: 0x7f0f016c
            public const int retry = 2131689836;

            // aapt resource value: 0x7f0f016d
            public const int save_percent = 2131689837;

            // aapt resource value: 0x7f0f016e
            public const int sbs_credits_label = 2131689838;

            // aapt resource value: 0x7f0f016f
            public const int search_examples = 2131689839;

            // aapt resource value: 0x7f0f0170
            public const int search_menu_title = 2131689840;

            // aapt resource value: 0x7f0f0171
            public const int settings = 2131689841;

            // aapt resource value: 0x7f0f0012
            public const int SettingsUpdated = 2131689490;

            // aapt resource value: 0x7f0f0172
            public const int share_description = 2131689842;

            // aapt resource value: 0x7f0f0173
            public const int share_subject = 2131689843;

            // aapt resource value: 0x7f0f0174
            public const int share_title = 2131689844;

            // aapt resource value: 0x7f0f0013
            public const int SignUpFailed = 2131689491;

            // aapt resource value: 0x7f0f0014
            public const int SignUpFailedError = 2131689492;

            // aapt resource value: 0x7f0f0015
            public const int SignUpSucceeded = 2131689493;

            // aapt resource value: 0x7f0f0175
            public const int sign_in = 2131689845;

            // aapt resource value: 0x7f0f0176
            public const int sign_in_lower = 2131689846;

            // aapt resource value: 0x7f0f0177
            public const int sign_up = 2131689847;

            // aapt resource value: 0x7f0f0178
            public const int sign_up_lower = 2131689848;

            // aapt resource value: 0x7f0f0016
            public const int SolutionFeedbackThankYou = 2131689494;

            // aapt resource value: 0x7f0f0179
            public const int status_bar_notification_info_overflow = 2131689849;

            // aapt resource value: 0x7f0f017a
            public const int stepbystep_label = 2131689850;

            // aapt resource value: 0x7f0f017b
            public const int store_rating_message = 2131689851;

            // aapt resource value: 0x7f0f0180
            public const int subject_algebra = 2131689856;

            // aapt resource value: 0x7f0f0181
            public const int subject_basicmath = 2131689857;

            // aapt resource value: 0x7f0f0182
            public const int subject_calculus = 2131689858;

            // aapt resource value: 0x7f0f0183
            public const int subject_chemistry = 2131689859;

            // aapt resource value: 0x7f0f0184
            public const int subject_finitemath = 2131689860;

            // aapt resource value: 0x7f0f0185
            public const int subject_geometry = 2131689861;

            // aapt resource value: 0x7f0f0186
            public const int subject_graph = 2131689862;

            // aapt resource value: 0x7f0f0187
            public const int subject_linearalgebra = 2131689863;

            // aapt resource value: 0x7f0f0188
            public const int subject_prealgebra = 2131689864;

            // aapt resource value: 0x7f0f0189
            public const int subject_precalculus = 2131689865;

            // aapt resource value: 0x7f0f018a
            public const int subject_statistics = 2131689866;

            // aapt resource value: 0x7f0f018b
            public const int subject_trigonometry = 2131689867;

            // aapt resource value: 0x7f0f018c
            public const int submit = 2131689868;

            // aapt resource value: 0x7f0f018d
            public const int subscription_recurly_paused_upgrade = 2131689869;

            // aapt resource value: 0x7f0f018e
            public const int subscription_recurly_paused_viewsteps = 2131689870;

            // aapt resource value: 0x7f0f0191
            public const int subscription_restored = 2131689873;

            // aapt resource value: 0x7f0f018f
            public const int subscription_restore_error = 2131689871;

            // aapt resource value: 0x7f0f0190
            public const int subscription_restore_none = 2131689872;

            // aapt resource value: 0x7f0f0192
            public const int subscription_status = 2131689874;

            // aapt resource value: 0x7f0f0193
            public const int subtitle_available = 2131689875;

            // aapt resource value: 0x7f0f0194
            public const int subtitle_satisfaction = 2131689876;

            // aapt resource value: 0x7f0f0195
            public const int subtitle_step_by_step = 2131689877;

            // aapt resource value: 0x7f0f0196
            public const int subtitle_used = 2131689878;

            // aapt resource value: 0x7f0f017c
            public const int sub_status_active = 2131689852;

            // aapt resource value: 0x7f0f017d
            public const int sub_status_canceled = 2131689853;

            // aapt resource value: 0x7f0f017e
            public const int sub_status_none = 2131689854;

            // aapt resource value: 0x7f0f017f
            public const int sub_status_paused = 2131689855;

            // aapt resource value: 0x7f0f0197
            public const int success = 2131689879;

            // aapt resource value: 0x7f0f0198
            public const int survey_detail_hint = 2131689880;

            // aapt resource value: 0x7f0f0199
            public const int survey_detail_submit = 2131689881;

            // aapt resource value: 0x7f0f019a
            public const int survey_detail_text = 2131689882;

            // aapt resource value: 0x7f0f019b
            public const int survey_detail_title = 2131689883;

            // aapt resource value: 0x7f0f019c
            public const int title_about = 2131689884;

            // aapt resource value: 0x7f0f019d
            public const int title_account = 2131689885;

            // aapt resource value: 0x7f0f019e
            public const int title_activity_webview = 2131689886;

            // aapt resource value: 0x7f0f019f
            public const int title_alt_upgrade = 2131689887;

            // aapt resource value: 0x7f0f01a0
            public const int title_available = 2131689888;

            // aapt resource value: 0x7f0f01a1
            public const int title_email = 2131689889;

            // aapt resource value: 0x7f0f01a2
            public const int title_error_generic = 2131689890;

            // aapt resource value: 0x7f0f01a3
            public const int title_examples = 2131689891;

            // aapt resource value: 0x7f0f01a4
            public const int title_facebook_no_email = 2131689892;

            // aapt resource value: 0x7f0f01a5
            public const int title_forgot_password = 2131689893;

            // aapt resource value: 0x7f0f01a6
            public const int title_glossary = 2131689894;

            // aapt resource value: 0x7f0f01a7
            public const int title_graph = 2131689895;

            // aapt resource value: 0x7f0f01a8
            public const int title_learn_more_tutoring = 2131689896;

            // aapt resource value: 0x7f0f01a9
            public const int title_matrix = 2131689897;

            // aapt resource value: 0x7f0f01aa
            public const int title_no_connectivity = 2131689898;

            // aapt resource value: 0x7f0f01ab
            public const int title_password = 2131689899;

            // aapt resource value: 0x7f0f01ac
            public const int title_periodic_table = 2131689900;

            // aapt resource value: 0x7f0f01ad
            public const int title_profile = 2131689901;

            // aapt resource value: 0x7f0f01ae
            public const int title_rate_solution = 2131689902;

            // aapt resource value: 0x7f0f01af
            public const int title_satisfaction = 2131689903;

            // aapt resource value: 0x7f0f01b0
            public const int title_signin = 2131689904;

            // aapt resource value: 0x7f0f01b1
            public const int title_signout = 2131689905;

            // aapt resource value: 0x7f0f01b2
            public const int title_signup = 2131689906;

            // aapt resource value: 0x7f0f01b3
            public const int title_step_by_step = 2131689907;

            // aapt resource value: 0x7f0f01b4
            public const int title_subscription = 2131689908;

            // aapt resource value: 0x7f0f01b5
            public const int title_thank_you = 2131689909;

            // aapt resource value: 0x7f0f01b7
            public const int title_topics = 2131689911;

            // aapt resource value: 0x7f0f01b6
            public const int title_topic_suggestion = 2131689910;

            // aapt resource value: 0x7f0f01b8
            public const int title_trig = 2131689912;

            // aapt resource value: 0x7f0f01b9
            public const int title_upgrade = 2131689913;

            // aapt resource value: 0x7f0f01ba
            public const int title_used = 2131689914;

            // aapt resource value: 0x7f0f01bb
            public const int topics_more = 2131689915;

            // aapt resource value: 0x7f0f01bc
            public const int topics_survey = 2131689916;

            // aapt resource value: 0x7f0f01bd
            public const int tutorial_dismiss = 2131689917;

            // aapt resource value: 0x7f0f01be
            public const int tutorial_next = 2131689918;

            // aapt resource value: 0x7f0f01bf
            public const int tutorial_skip = 2131689919;

            // aapt resource value: 0x7f0f01c0
            public const int tutorial_step1 = 2131689920;

            // aapt resource value: 0x7f0f01c1
            public const int tutorial_step2 = 2131689921;

            // aapt resource value: 0x7f0f01c2
            public const int tutorial_step2_5 = 2131689922;

            // aapt resource value: 0x7f0f01c3
            public const int tutorial_step2_kitkat = 2131689923;

            // aapt resource value: 0x7f0f01c4
            public const int tutorial_step3 = 2131689924;

            // aapt resource value: 0x7f0f01c5
            public const int tutorial_step4 = 2131689925;

            // aapt resource value: 0x7f0f01c6
            public const int tutorial_step5 = 2131689926;

            // aapt resource value: 0x7f0f01c7
            public const int tutoring_label = 2131689927;

            // aapt resource value: 0x7f0f01c8
            public const int update = 2131689928;

            // aapt resource value: 0x7f0f01c9
            public const int upgrade_basic = 2131689929;

            // aapt resource value: 0x7f0f01ca
            public const int upgrade_basic_sub = 2131689930;

            // aapt resource value: 0x7f0f01cb
            public const int upgrade_error_connection = 2131689931;

            // aapt resource value: 0x7f0f01cc
            public const int upgrade_error_generic = 2131689932;

            // aapt resource value: 0x7f0f01cd
            public const int upgrade_item_owned = 2131689933;

            // aapt resource value: 0x7f0f01ce
            public const int upgrade_monthly_copy = 2131689934;

            // aapt resource value: 0x7f0f01cf
            public const int upgrade_per_month = 2131689935;

            // aapt resource value: 0x7f0f01d0
            public const int upgrade_per_year = 2131689936;

            // aapt resource value: 0x7f0f01d1
            public const int upgrade_premium = 2131689937;

            // aapt resource value: 0x7f0f01d2
            public const int upgrade_premium_check1 = 2131689938;

            // aapt resource value: 0x7f0f01d3
            public const int upgrade_premium_check2 = 2131689939;

            // aapt resource value: 0x7f0f01d4
            public const int upgrade_premium_check3 = 2131689940;

            // aapt resource value: 0x7f0f01d5
            public const int upgrade_premium_check4 = 2131689941;

            // aapt resource value: 0x7f0f01d6
            public const int upgrade_premium_sub = 2131689942;

            // aapt resource value: 0x7f0f01d7
            public const int upgrade_sign_in_link = 2131689943;

            // aapt resource value: 0x7f0f01d8
            public const int version = 2131689944;

            // aapt resource value: 0x7f0f01d9
            public const int voice_say = 2131689945;

            // aapt resource value: 0x7f0f01da
            public const int x = 2131689946;

            // aapt resource value: 0x7f0f01db
            public const int xform_access_full = 2131689947;

            // aapt resource value: 0x7f0f01dc
            public const int xform_add_live_tutoring = 2131689948;

            // aapt resource value: 0x7f0f01dd
            public const int xform_chat = 2131689949;

            // aapt resource value: 0x7f0f01de
            public const int xform_choosePlan = 2131689950;

            // aapt resource value: 0x7f0f01df
            public const int xform_clearHistory = 2131689951;

            // aapt resource value: 0x7f0f01e0
            public const int xform_clearHistoryConfirm = 2131689952;

            // aapt resource value: 0x7f0f01e1
            public const int xform_go = 2131689953;

            // aapt resource value: 0x7f0f01e2
            public const int xform_learn_more = 2131689954;

            // aapt resource value: 0x7f0f01e3
            public const int xform_legal_privacy_text = 2131689955;

            // aapt resource value: 0x7f0f01e4
            public const int xform_legal_terms = 2131689956;

            // aapt resource value: 0x7f0f01e5
            public const int xform_legal_terms_text = 2131689957;

            // aapt resource value: 0x7f0f01e6
            public const int xform_line1 = 2131689958;

            // aapt resource value: 0x7f0f01e7
            public const int xform_line2 = 2131689959;

            // aapt resource value: 0x7f0f01e8
            public const int xform_line3 = 2131689960;

            // aapt resource value: 0x7f0f01e9
            public const int xform_line4 = 2131689961;

            // aapt resource value: 0x7f0f01ea
            public const int xform_live_tutoring = 2131689962;

            // aapt resource value: 0x7f0f01eb
            public const int xform_monthLabel = 2131689963;

            // aapt resource value: 0x7f0f01ec
            public const int xform_monthly_breakdown = 2131689964;

            // aapt resource value: 0x7f0f01ed
            public const int xform_no_thanks = 2131689965;

            // aapt resource value: 0x7f0f01ee
            public const int xform_or = 2131689966;

            // aapt resource value: 0x7f0f01ef
            public const int xform_premium = 2131689967;

            // aapt resource value: 0x7f0f01f0
            public const int xform_problems_solved = 2131689968;

            // aapt resource value: 0x7f0f01f1
            public const int xform_saveLabel = 2131689969;

            // aapt resource value: 0x7f0f01f2
            public const int xform_signInButton = 2131689970;

            // aapt resource value: 0x7f0f01f3
            public const int xform_signInLabel = 2131689971;

            // aapt resource value: 0x7f0f01f4
            public const int xform_stepBullet1 = 2131689972;

            // aapt resource value: 0x7f0f01f5
            public const int xform_stepBullet2 = 2131689973;

            // aapt resource value: 0x7f0f01f6
            public const int xform_stepBullet3 = 2131689974;

            // aapt resource value: 0x7f0f01f7
            public const int xform_stepByStep = 2131689975;

            // aapt resource value: 0x7f0f01f8
            public const int xform_steps = 2131689976;

            // aapt resource value: 0x7f0f01f9
            public const int xform_tutor_blurb = 2131689977;

            // aapt resource value: 0x7f0f01fa
            public const int xform_tutor_blurb_bolded = 2131689978;

            // aapt resource value: 0x7f0f01fb
            public const int xform_tutor_refund_note = 2131689979;

            // aapt resource value: 0x7f0f01fc
            public const int xform_upgradeButton = 2131689980;

            // aapt resource value: 0x7f0f01fd
            public const int xform_upgrade_billed_annually = 2131689981;

            // aapt resource value: 0x7f0f01fe
            public const int xform_upgrade_plan = 2131689982;

            // aapt resource value: 0x7f0f01ff
            public const int xform_view_ads = 2131689983;

            // aapt resource value: 0x7f0f0200
            public const int xform_yearLabel = 2131689984;

            // aapt resource value: 0x7f0f0201
            public const int yearly = 2131689985;

            // aapt resource value: 0x7f0f0202
            public const int yes = 2131689986;
            
            static String() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
    }
}
#pragma warning restore 1591
