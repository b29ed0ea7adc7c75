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
            

            // added with the app's resources (Resources/values/strings.xml)

            // aapt resource value: 0x7f0f0203
            public const int about = 2131689987;

            // aapt resource value: 0x7f0f0204
            public const int access_label = 2131689988;

            // aapt resource value: 0x7f0f0205
            public const int AccessAnywhere = 2131689989;

            // aapt resource value: 0x7f0f0206
            public const int AccessAnywhereMessage = 2131689990;

            // aapt resource value: 0x7f0f0207
            public const int account = 2131689991;

            // aapt resource value: 0x7f0f0208
            public const int Account = 2131689992;

            // aapt resource value: 0x7f0f0209
            public const int AccountCreationSuccessful = 2131689993;

            // aapt resource value: 0x7f0f020a
            public const int AccountRegisteredSuccessfully = 2131689994;

            // aapt resource value: 0x7f0f020b
            public const int advertisement_problem = 2131689995;

            // aapt resource value: 0x7f0f020c
            public const int AlreadyHaveAccount = 2131689996;

            // aapt resource value: 0x7f0f020d
            public const int AlreadyUpgraded = 2131689997;

            // aapt resource value: 0x7f0f020e
            public const int AppName = 2131689998;

            // aapt resource value: 0x7f0f020f
            public const int backend_error = 2131689999;

            // aapt resource value: 0x7f0f0210
            public const int bstar = 2131690000;

            // aapt resource value: 0x7f0f0211
            public const int button_7 = 2131690001;

            // aapt resource value: 0x7f0f0212
            public const int button_8 = 2131690002;

            // aapt resource value: 0x7f0f0213
            public const int button_9 = 2131690003;

            // aapt resource value: 0x7f0f0214
            public const int button_cancel = 2131690004;

            // aapt resource value: 0x7f0f0215
            public const int button_ok = 2131690005;

            // aapt resource value: 0x7f0f0216
            public const int camera_torch = 2131690006;

            // aapt resource value: 0x7f0f0217
            public const int camera_torch_on = 2131690007;

            // aapt resource value: 0x7f0f0218
            public const int CameraStreamsAccessFailed = 2131690008;

            // aapt resource value: 0x7f0f0219
            public const int CameraStreamsFormatUnsupported = 2131690009;

            // aapt resource value: 0x7f0f021a
            public const int CameraStreamsReadFlap = 2131690010;

            // aapt resource value: 0x7f0f021b
            public const int CameraStreamsUnexpected = 2131690011;

            // aapt resource value: 0x7f0f021c
            public const int CameraTextFlashOff = 2131690012;

            // aapt resource value: 0x7f0f021d
            public const int CameraTextFlashOn = 2131690013;

            // aapt resource value: 0x7f0f021e
            public const int cancel_button_text = 2131690014;

            // aapt resource value: 0x7f0f021f
            public const int chat_history = 2131690015;

            // aapt resource value: 0x7f0f0220
            public const int checkBackSoon = 2131690016;

            // aapt resource value: 0x7f0f0221
            public const int clear_history = 2131690017;

            // aapt resource value: 0x7f0f0222
            public const int clear_history_prompt = 2131690018;

            // aapt resource value: 0x7f0f0223
            public const int closeDrawerContentDescRes = 2131690019;

            // aapt resource value: 0x7f0f0224
            public const int content_capture = 2131690020;

            // aapt resource value: 0x7f0f0225
            public const int could_not_identify_math = 2131690021;

            // aapt resource value: 0x7f0f0226
            public const int could_not_read = 2131690022;

            // aapt resource value: 0x7f0f0227
            public const int CreateAnAccount = 2131690023;

            // aapt resource value: 0x7f0f0228
            public const int dismiss = 2131690024;

            // aapt resource value: 0x7f0f0229
            public const int DismissButton = 2131690025;

            // aapt resource value: 0x7f0f022a
            public const int dontSeeMyTopic = 2131690026;

            // aapt resource value: 0x7f0f022b
            public const int EducatorActivationErrorHub = 2131690027;

            // aapt resource value: 0x7f0f022c
            public const int email = 2131690028;

            // aapt resource value: 0x7f0f022d
            public const int error_10 = 2131690029;

            // aapt resource value: 0x7f0f022e
            public const int error_upgrade_account_type_hs = 2131690030;

            // aapt resource value: 0x7f0f022f
            public const int error_upgrade_account_type_lms = 2131690031;

            // aapt resource value: 0x7f0f0230
            public const int error_upgrade_language_unsupported = 2131690032;

            // aapt resource value: 0x7f0f0231
            public const int error_upgrade_open = 2131690033;

            // aapt resource value: 0x7f0f0232
            public const int ErrorFailedToSignIn = 2131690034;

            // aapt resource value: 0x7f0f0233
            public const int ErrorGoogleSignInFailed = 2131690035;

            // aapt resource value: 0x7f0f0234
            public const int ErrorNoTranslatedTopics = 2131690036;

            // aapt resource value: 0x7f0f0235
            public const int examples_of = 2131690037;

            // aapt resource value: 0x7f0f0236
            public const int expandTopicList = 2131690038;

            // aapt resource value: 0x7f0f0237
            public const int FacebookEmailError = 2131690039;

            // aapt resource value: 0x7f0f0238
            public const int FacebookError = 2131690040;

            // aapt resource value: 0x7f0f0239
            public const int FailedToConnect = 2131690041;

            // aapt resource value: 0x7f0f023a
            public const int game_problem = 2131690042;

            // aapt resource value: 0x7f0f023b
            public const int GENERIC_ERROR_MESSAGE = 2131690043;

            // aapt resource value: 0x7f0f023c
            public const int GoogleConnectionError = 2131690044;

            // aapt resource value: 0x7f0f023d
            public const int GoogleError = 2131690045;

            // aapt resource value: 0x7f0f023e
            public const int help = 2131690046;

            // aapt resource value: 0x7f0f023f
            public const int IAPPing_AlreadySubscribed = 2131690047;

            // aapt resource value: 0x7f0f0240
            public const int IAPPing_Canceled = 2131690048;

            // aapt resource value: 0x7f0f0241
            public const int IAPPing_DeveloperError = 2131690049;

            // aapt resource value: 0x7f0f0242
            public const int IAPPing_ItemUnavailable = 2131690050;

            // aapt resource value: 0x7f0f0243
            public const int IAPPing_NoItemToRedeem = 2131690051;

            // aapt resource value: 0x7f0f0244
            public const int IAPPing_NoMarketFound = 2131690052;

            // aapt resource value: 0x7f0f0245
            public const int IAPPing_PaymentFailed = 2131690053;

            // aapt resource value: 0x7f0f0246
            public const int IAPPing_PaymentInvalid = 2131690054;

            // aapt resource value: 0x7f0f0247
            public const int IAPPing_Unavailable = 2131690055;

            // aapt resource value: 0x7f0f0248
            public const int icon_graph = 2131690056;

            // aapt resource value: 0x7f0f0249
            public const int invalid_line_graph = 2131690057;

            // aapt resource value: 0x7f0f024a
            public const int just_now_email_updated = 2131690058;

            // aapt resource value: 0x7f0f024b
            public const int just_now_logged_in = 2131690059;

            // aapt resource value: 0x7f0f024c
            public const int just_now_logged_out = 2131690060;

            // aapt resource value: 0x7f0f024d
            public const int just_now_password_updated = 2131690061;

            // aapt resource value: 0x7f0f024e
            public const int label_11 = 2131690062;

            // aapt resource value: 0x7f0f024f
            public const int label_12 = 2131690063;

            // aapt resource value: 0x7f0f0250
            public const int label_13 = 2131690064;

            // aapt resource value: 0x7f0f0251
            public const int label_22 = 2131690065;

            // aapt resource value: 0x7f0f0252
            public const int label_24 = 2131690066;

            // aapt resource value: 0x7f0f0253
            public const int label_25 = 2131690067;

            // aapt resource value: 0x7f0f0254
            public const int label_7 = 2131690068;

            // aapt resource value: 0x7f0f0255
            public const int LetsGetYouSetUp = 2131690069;

            // aapt resource value: 0x7f0f0256
            public const int Login = 2131690070;

            // aapt resource value: 0x7f0f0257
            public const int LookingForYourAccount = 2131690071;

            // aapt resource value: 0x7f0f0258
            public const int member_revoked_error = 2131690072;

            // aapt resource value: 0x7f0f0259
            public const int message_7 = 2131690073;

            // aapt resource value: 0x7f0f025a
            public const int message_8 = 2131690074;

            // aapt resource value: 0x7f0f025b
            public const int month = 2131690075;

            // aapt resource value: 0x7f0f025c
            public const int NoConnectionMessage = 2131690076;

            // aapt resource value: 0x7f0f025d
            public const int NoConnectionTitle = 2131690077;

            // aapt resource value: 0x7f0f025e
            public const int NoInternetConnection = 2131690078;

            // aapt resource value: 0x7f0f025f
            public const int noInternetMsg = 2131690079;

            // aapt resource value: 0x7f0f0260
            public const int OK = 2131690080;

            // aapt resource value: 0x7f0f0261
            public const int Okay = 2131690081;

            // aapt resource value: 0x7f0f0262
            public const int Oops = 2131690082;

            // aapt resource value: 0x7f0f0263
            public const int openDrawerContentDescRes = 2131690083;

            // aapt resource value: 0x7f0f0264
            public const int password = 2131690084;

            // aapt resource value: 0x7f0f0265
            public const int PasswordCreate = 2131690085;

            // aapt resource value: 0x7f0f0266
            public const int PasswordText = 2131690086;

            // aapt resource value: 0x7f0f0267
            public const int pleaseSelectRating = 2131690087;

            // aapt resource value: 0x7f0f0268
            public const int problem_type_graph = 2131690088;

            // aapt resource value: 0x7f0f0269
            public const int rate_syvilin_appstore = 2131690089;

            // aapt resource value: 0x7f0f026a
            public const int rate_syvilin_title = 2131690090;

            // aapt resource value: 0x7f0f026b
            public const int serverDataError = 2131690091;

            // aapt resource value: 0x7f0f026c
            public const int signin = 2131690092;

            // aapt resource value: 0x7f0f026d
            public const int SignInPlayStoreSubscriptionError = 2131690093;

            // aapt resource value: 0x7f0f026e
            public const int SignInText = 2131690094;

            // aapt resource value: 0x7f0f026f
            public const int signupBlock_negativeButton = 2131690095;

            // aapt resource value: 0x7f0f0270
            public const int signupBlock_positiveButton = 2131690096;

            // aapt resource value: 0x7f0f0271
            public const int snack_button_dismiss = 2131690097;

            // aapt resource value: 0x7f0f0272
            public const int snack_login_already_signed = 2131690098;

            // aapt resource value: 0x7f0f0273
            public const int snackbar_dismiss = 2131690099;

            // aapt resource value: 0x7f0f0274
            public const int StartLearning = 2131690100;

            // aapt resource value: 0x7f0f0275
            public const int subject_graphing = 2131690101;

            // aapt resource value: 0x7f0f0276
            public const int SubscriptionPing_NoItemToRedeem = 2131690102;

            // aapt resource value: 0x7f0f0277
            public const int SubscriptionPing_NowRedeemed = 2131690103;

            // aapt resource value: 0x7f0f0278
            public const int SubscriptionPing_RestoreFailed = 2131690104;

            // aapt resource value: 0x7f0f0279
            public const int survey_empty_message = 2131690105;

            // aapt resource value: 0x7f0f027a
            public const int swver = 2131690106;

            // aapt resource value: 0x7f0f027b
            public const int terms_of_use = 2131690107;

            // aapt resource value: 0x7f0f027c
            public const int TimeSavePercent = 2131690108;

            // aapt resource value: 0x7f0f027d
            public const int TryAgain = 2131690109;

            // aapt resource value: 0x7f0f027e
            public const int tutor_wrong_payment_1 = 2131690110;

            // aapt resource value: 0x7f0f027f
            public const int tutor_wrong_payment_2 = 2131690111;

            // aapt resource value: 0x7f0f0280
            public const int tutors_sbs_not_english = 2131690112;

            // aapt resource value: 0x7f0f0281
            public const int upgrade = 2131690113;

            // aapt resource value: 0x7f0f0282
            public const int upgrade_contact_support = 2131690114;

            // aapt resource value: 0x7f0f0283
            public const int upgrade_error_already_upgraded = 2131690115;

            // aapt resource value: 0x7f0f0284
            public const int upgrade_error_unavailable = 2131690116;

            // aapt resource value: 0x7f0f0285
            public const int UpgradeSuccess = 2131690117;

            // aapt resource value: 0x7f0f0286
            public const int upload_failed = 2131690118;

            // aapt resource value: 0x7f0f0287
            public const int user_session_expired = 2131690119;

            // aapt resource value: 0x7f0f0288
            public const int Welcome = 2131690120;

            // aapt resource value: 0x7f0f0289
            public const int wstar = 2131690121;

            // aapt resource value: 0x7f0f028a
            public const int year = 2131690122;
            
            static String() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
        
        public partial class Array {
            
            // aapt resource value: 0x7f030000
            public const int matrix_options = 2130903040;

            static Array() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Array() {
            }
        }
        
        public partial class Boolean {
            
            // aapt resource value: 0x7f050000
            public const int ShouldLockOrientation = 2131034112;

            // aapt resource value: 0x7f050001
            public const int UploadOCR = 2131034113;

            static Boolean() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Boolean() {
            }
        }
        
        public partial class Color {
            
            // aapt resource value: 0x7f060000
            public const int colorPrimary = 2131099648;

            // aapt resource value: 0x7f060001
            public const int icon_button_color = 2131099649;

            // aapt resource value: 0x7f060002
            public const int mw_bg_key = 2131099650;

            // aapt resource value: 0x7f060003
            public const int mw_bg_key_dark = 2131099651;

            // aapt resource value: 0x7f060004
            public const int mw_bg_key_light = 2131099652;

            // aapt resource value: 0x7f060005
            public const int mw_bg_keyshadow = 2131099653;

            // aapt resource value: 0x7f060006
            public const int mw_bg_primary = 2131099654;

            // aapt resource value: 0x7f060007
            public const int mw_fg_key_dark_secondary = 2131099655;

            // aapt resource value: 0x7f060008
            public const int mw_fg_key_green = 2131099656;

            // aapt resource value: 0x7f060009
            public const int mw_fg_key_primary_dark = 2131099657;

            // aapt resource value: 0x7f06000a
            public const int mw_fg_key_primary_light = 2131099658;

            // aapt resource value: 0x7f06000b
            public const int mw_fg_key_secondary = 2131099659;

            // aapt resource value: 0x7f06000c
            public const int secondaryInfoColor = 2131099660;

            static Color() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Color() {
            }
        }
        
        public partial class Drawable {
            
            // aapt resource value: 0x7f080000
            public const int account_bottom_nav_round = 2131230720;

            // aapt resource value: 0x7f080001
            public const int border_profile_active_background = 2131230721;

            // aapt resource value: 0x7f080002
            public const int border_profile_background = 2131230722;

            // aapt resource value: 0x7f080003
            public const int logo = 2131230723;

            // aapt resource value: 0x7f080004
            public const int menu_algebra = 2131230724;

            // aapt resource value: 0x7f080005
            public const int menu_algebra_white = 2131230725;

            // aapt resource value: 0x7f080006
            public const int menu_basicmath = 2131230726;

            // aapt resource value: 0x7f080007
            public const int menu_basicmath_white = 2131230727;

            // aapt resource value: 0x7f080008
            public const int menu_calculus = 2131230728;

            // aapt resource value: 0x7f080009
            public const int menu_calculus_white = 2131230729;

            // aapt resource value: 0x7f08000a
            public const int menu_chemistry = 2131230730;

            // aapt resource value: 0x7f08000b
            public const int menu_chemistry_white = 2131230731;

            // aapt resource value: 0x7f08000c
            public const int menu_finitemath = 2131230732;

            // aapt resource value: 0x7f08000d
            public const int menu_finitemath_white = 2131230733;

            // aapt resource value: 0x7f08000e
            public const int menu_graphing = 2131230734;

            // aapt resource value: 0x7f08000f
            public const int menu_graphing_white = 2131230735;

            // aapt resource value: 0x7f080010
            public const int menu_linearalgebra = 2131230736;

            // aapt resource value: 0x7f080011
            public const int menu_linearalgebra_white = 2131230737;

            // aapt resource value: 0x7f080012
            public const int menu_prealgebra = 2131230738;

            // aapt resource value: 0x7f080013
            public const int menu_prealgebra_white = 2131230739;

            // aapt resource value: 0x7f080014
            public const int menu_precalculus = 2131230740;

            // aapt resource value: 0x7f080015
            public const int menu_precalculus_white = 2131230741;

            // aapt resource value: 0x7f080016
            public const int menu_statistics = 2131230742;

            // aapt resource value: 0x7f080017
            public const int menu_statistics_white = 2131230743;

            // aapt resource value: 0x7f080018
            public const int menu_trigonometry = 2131230744;

            // aapt resource value: 0x7f080019
            public const int menu_trigonometry_white = 2131230745;

            // aapt resource value: 0x7f08001a
            public const int syvilin_icon_chat_rounded = 2131230746;

            static Drawable() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
        
        public partial class Id {
            
            // aapt resource value: 0x7f090000
            public const int action_about = 2131296256;

            // aapt resource value: 0x7f090001
            public const int action_account = 2131296257;

            // aapt resource value: 0x7f090002
            public const int action_algebra = 2131296258;

            // aapt resource value: 0x7f090003
            public const int action_basicmath = 2131296259;

            // aapt resource value: 0x7f090004
            public const int action_calculus = 2131296260;

            // aapt resource value: 0x7f090005
            public const int action_chemistry = 2131296261;

            // aapt resource value: 0x7f090006
            public const int action_examples = 2131296262;

            // aapt resource value: 0x7f090007
            public const int action_finitemath = 2131296263;

            // aapt resource value: 0x7f090008
            public const int action_graphing = 2131296264;

            // aapt resource value: 0x7f090009
            public const int action_help = 2131296265;

            // aapt resource value: 0x7f09000a
            public const int action_linearalgebra = 2131296266;

            // aapt resource value: 0x7f09000b
            public const int action_prealgebra = 2131296267;

            // aapt resource value: 0x7f09000c
            public const int action_precalculus = 2131296268;

            // aapt resource value: 0x7f09000d
            public const int action_signin = 2131296269;

            // aapt resource value: 0x7f09000e
            public const int action_statistics = 2131296270;

            // aapt resource value: 0x7f09000f
            public const int action_trigonometry = 2131296271;

            // aapt resource value: 0x7f090010
            public const int action_upgrade = 2131296272;

            // aapt resource value: 0x7f090011
            public const int body_stub = 2131296273;

            // aapt resource value: 0x7f090012
            public const int btn_done = 2131296274;

            // aapt resource value: 0x7f090013
            public const int btn_facebook_view = 2131296275;

            // aapt resource value: 0x7f090014
            public const int btn_google_view = 2131296276;

            // aapt resource value: 0x7f090015
            public const int btn_signinup = 2131296277;

            // aapt resource value: 0x7f090016
            public const int btn_submit = 2131296278;

            // aapt resource value: 0x7f090017
            public const int btn_update_password = 2131296279;

            // aapt resource value: 0x7f090018
            public const int btnCancel = 2131296280;

            // aapt resource value: 0x7f090019
            public const int btnEmail = 2131296281;

            // aapt resource value: 0x7f09001a
            public const int btnFacebookSignInUp = 2131296282;

            // aapt resource value: 0x7f09001b
            public const int btnGoogleSignInUp = 2131296283;

            // aapt resource value: 0x7f09001c
            public const int btnNewAccount = 2131296284;

            // aapt resource value: 0x7f09001d
            public const int btnOk = 2131296285;

            // aapt resource value: 0x7f09001e
            public const int btnPassword = 2131296286;

            // aapt resource value: 0x7f09001f
            public const int btnSettings = 2131296287;

            // aapt resource value: 0x7f090020
            public const int btnSignIn = 2131296288;

            // aapt resource value: 0x7f090021
            public const int btnSignOut = 2131296289;

            // aapt resource value: 0x7f090022
            public const int btnSignUp = 2131296290;

            // aapt resource value: 0x7f090023
            public const int btnSubmit = 2131296291;

            // aapt resource value: 0x7f090024
            public const int btnSubscription = 2131296292;

            // aapt resource value: 0x7f090025
            public const int button_elementNext = 2131296293;

            // aapt resource value: 0x7f090026
            public const int button_elementPrevious = 2131296294;

            // aapt resource value: 0x7f090027
            public const int button_insert = 2131296295;

            // aapt resource value: 0x7f090028
            public const int camera_capture_button = 2131296296;

            // aapt resource value: 0x7f090029
            public const int camera_crosshair = 2131296297;

            // aapt resource value: 0x7f09002a
            public const int camera_light_button = 2131296298;

            // aapt resource value: 0x7f09002b
            public const int camera_preview = 2131296299;

            // aapt resource value: 0x7f09002c
            public const int camphoto_crosshair = 2131296300;

            // aapt resource value: 0x7f09002d
            public const int camphoto_flash = 2131296301;

            // aapt resource value: 0x7f09002e
            public const int camphoto_layTutorial = 2131296302;

            // aapt resource value: 0x7f09002f
            public const int camphoto_shutter = 2131296303;

            // aapt resource value: 0x7f090030
            public const int camphoto_snackbar = 2131296304;

            // aapt resource value: 0x7f090031
            public const int camphoto_texture = 2131296305;

            // aapt resource value: 0x7f090032
            public const int clSnackbar = 2131296306;

            // aapt resource value: 0x7f090033
            public const int Comment = 2131296307;

            // aapt resource value: 0x7f090034
            public const int done = 2131296308;

            // aapt resource value: 0x7f090035
            public const int drawerLayout = 2131296309;

            // aapt resource value: 0x7f090036
            public const int envLabel = 2131296310;

            // aapt resource value: 0x7f090037
            public const int err_email_facebook = 2131296311;

            // aapt resource value: 0x7f090038
            public const int err_email_invalid = 2131296312;

            // aapt resource value: 0x7f090039
            public const int err_email_not_found = 2131296313;

            // aapt resource value: 0x7f09003a
            public const int err_email_taken = 2131296314;

            // aapt resource value: 0x7f09003b
            public const int err_facebook_email_token = 2131296315;

            // aapt resource value: 0x7f09003c
            public const int err_generic = 2131296316;

            // aapt resource value: 0x7f09003d
            public const int err_password_invalid = 2131296317;

            // aapt resource value: 0x7f09003e
            public const int err_password_simple = 2131296318;

            // aapt resource value: 0x7f09003f
            public const int err_user_not_found = 2131296319;

            // aapt resource value: 0x7f090040
            public const int errorEmailEmpty = 2131296320;

            // aapt resource value: 0x7f090041
            public const int errorEmailInvalid = 2131296321;

            // aapt resource value: 0x7f090042
            public const int errorEmailTaken = 2131296322;

            // aapt resource value: 0x7f090043
            public const int errorPasswordEmpty = 2131296323;

            // aapt resource value: 0x7f090044
            public const int errorPasswordInvalid = 2131296324;

            // aapt resource value: 0x7f090045
            public const int errorPasswordSimple = 2131296325;

            // aapt resource value: 0x7f090046
            public const int errorSubscriptionUsed = 2131296326;

            // aapt resource value: 0x7f090047
            public const int errorUserNotFound = 2131296327;

            // aapt resource value: 0x7f090048
            public const int etSearch = 2131296328;

            // aapt resource value: 0x7f090049
            public const int fl_content = 2131296329;

            // aapt resource value: 0x7f09004a
            public const int formEmailBtnPay = 2131296330;

            // aapt resource value: 0x7f09004b
            public const int formEmailCurEmailText = 2131296331;

            // aapt resource value: 0x7f09004c
            public const int formEmailCurPasswordText = 2131296332;

            // aapt resource value: 0x7f09004d
            public const int formEmailNewEmailText = 2131296333;

            // aapt resource value: 0x7f09004e
            public const int formErrorEmailInvalid = 2131296334;

            // aapt resource value: 0x7f09004f
            public const int formErrorEmailTaken = 2131296335;

            // aapt resource value: 0x7f090050
            public const int formErrorEmailUnchanged = 2131296336;

            // aapt resource value: 0x7f090051
            public const int formErrorPasswordInvalid = 2131296337;

            // aapt resource value: 0x7f090052
            public const int forms_stub = 2131296338;

            // aapt resource value: 0x7f090053
            public const int grid = 2131296339;

            // aapt resource value: 0x7f090054
            public const int helpView = 2131296340;

            // aapt resource value: 0x7f090055
            public const int imgMW = 2131296341;

            // aapt resource value: 0x7f090056
            public const int inflator_stub = 2131296342;

            // aapt resource value: 0x7f090057
            public const int innerContent = 2131296343;

            // aapt resource value: 0x7f090058
            public const int insert = 2131296344;

            // aapt resource value: 0x7f090059
            public const int keyboard = 2131296345;

            // aapt resource value: 0x7f09005a
            public const int lay_create_wrapper = 2131296346;

            // aapt resource value: 0x7f09005b
            public const int lay_form = 2131296347;

            // aapt resource value: 0x7f09005c
            public const int lay_keyboard = 2131296348;

            // aapt resource value: 0x7f09005d
            public const int lay_loader = 2131296349;

            // aapt resource value: 0x7f09005e
            public const int layForm = 2131296350;

            // aapt resource value: 0x7f09005f
            public const int layMlpOverlay = 2131296351;

            // aapt resource value: 0x7f090060
            public const int layout_elementBox = 2131296352;

            // aapt resource value: 0x7f090061
            public const int layoutBillingPageBuilder = 2131296353;

            // aapt resource value: 0x7f090062
            public const int layTutorial = 2131296354;

            // aapt resource value: 0x7f090063
            public const int ll = 2131296355;

            // aapt resource value: 0x7f090064
            public const int llRoot = 2131296356;

            // aapt resource value: 0x7f090065
            public const int lvListChapters = 2131296357;

            // aapt resource value: 0x7f090066
            public const int lvTopics = 2131296358;

            // aapt resource value: 0x7f090067
            public const int mathPixFormCameraContainer = 2131296359;

            // aapt resource value: 0x7f090068
            public const int navView = 2131296360;

            // aapt resource value: 0x7f090069
            public const int password_invalid_current = 2131296361;

            // aapt resource value: 0x7f09006a
            public const int password_invalid_new = 2131296362;

            // aapt resource value: 0x7f09006b
            public const int password_mismatch = 2131296363;

            // aapt resource value: 0x7f09006c
            public const int password_too_simple = 2131296364;

            // aapt resource value: 0x7f09006d
            public const int pic_logo = 2131296365;

            // aapt resource value: 0x7f09006e
            public const int popup = 2131296366;

            // aapt resource value: 0x7f09006f
            public const int privacyView = 2131296367;

            // aapt resource value: 0x7f090070
            public const int Question = 2131296368;

            // aapt resource value: 0x7f090071
            public const int rateUsView = 2131296369;

            // aapt resource value: 0x7f090072
            public const int ratings_layout = 2131296370;

            // aapt resource value: 0x7f090073
            public const int ratingView = 2131296371;

            // aapt resource value: 0x7f090074
            public const int restoreView = 2131296372;

            // aapt resource value: 0x7f090075
            public const int RetryButton = 2131296373;

            // aapt resource value: 0x7f090076
            public const int searchButton = 2131296374;

            // aapt resource value: 0x7f090077
            public const int skip1 = 2131296375;

            // aapt resource value: 0x7f090078
            public const int skip2 = 2131296376;

            // aapt resource value: 0x7f090079
            public const int skip2_5 = 2131296377;

            // aapt resource value: 0x7f09007a
            public const int skip3 = 2131296378;

            // aapt resource value: 0x7f09007b
            public const int spinner_elementList = 2131296379;

            // aapt resource value: 0x7f09007c
            public const int SpinnerColumns = 2131296380;

            // aapt resource value: 0x7f09007d
            public const int SpinnerRows = 2131296381;

            // aapt resource value: 0x7f09007e
            public const int splash_wrap = 2131296382;

            // aapt resource value: 0x7f09007f
            public const int spnEnvironment = 2131296383;

            // aapt resource value: 0x7f090080
            public const int step3Instructions = 2131296384;

            // aapt resource value: 0x7f090081
            public const int stub_import = 2131296385;

            // aapt resource value: 0x7f090082
            public const int stubCreateAccount = 2131296386;

            // aapt resource value: 0x7f090083
            public const int stubvp = 2131296387;

            // aapt resource value: 0x7f090084
            public const int Submit = 2131296388;

            // aapt resource value: 0x7f090085
            public const int termsView = 2131296389;

            // aapt resource value: 0x7f090086
            public const int textView_a = 2131296390;

            // aapt resource value: 0x7f090087
            public const int textView_b = 2131296391;

            // aapt resource value: 0x7f090088
            public const int textView_c = 2131296392;

            // aapt resource value: 0x7f090089
            public const int textView_d = 2131296393;

            // aapt resource value: 0x7f09008a
            public const int title = 2131296394;

            // aapt resource value: 0x7f09008b
            public const int toolbar = 2131296395;

            // aapt resource value: 0x7f09008c
            public const int trig_func_parent = 2131296396;

            // aapt resource value: 0x7f09008d
            public const int tutorials = 2131296397;

            // aapt resource value: 0x7f09008e
            public const int tvSearch = 2131296398;

            // aapt resource value: 0x7f09008f
            public const int txt_cur_password = 2131296399;

            // aapt resource value: 0x7f090090
            public const int txt_email = 2131296400;

            // aapt resource value: 0x7f090091
            public const int txt_forgot = 2131296401;

            // aapt resource value: 0x7f090092
            public const int txt_legal = 2131296402;

            // aapt resource value: 0x7f090093
            public const int txt_new_password = 2131296403;

            // aapt resource value: 0x7f090094
            public const int txt_new_password2 = 2131296404;

            // aapt resource value: 0x7f090095
            public const int txt_password = 2131296405;

            // aapt resource value: 0x7f090096
            public const int txt_switch = 2131296406;

            // aapt resource value: 0x7f090097
            public const int txtEmail = 2131296407;

            // aapt resource value: 0x7f090098
            public const int txtMessage = 2131296408;

            // aapt resource value: 0x7f090099
            public const int txtPassword = 2131296409;

            // aapt resource value: 0x7f09009a
            public const int txtSuggestion = 2131296410;

            // aapt resource value: 0x7f09009b
            public const int txtTitle = 2131296411;

            // aapt resource value: 0x7f09009c
            public const int upgradeLayout = 2131296412;

            // aapt resource value: 0x7f09009d
            public const int verDetailTxt = 2131296413;

            // aapt resource value: 0x7f09009e
            public const int view_stub = 2131296414;

            // aapt resource value: 0x7f09009f
            public const int Viewport = 2131296415;

            // aapt resource value: 0x7f0900a0
            public const int viewstub_import = 2131296416;

            // aapt resource value: 0x7f0900a1
            public const int webView = 2131296417;

            // aapt resource value: 0x7f0900a2
            public const int webview = 2131296418;

            // aapt resource value: 0x7f0900a3
            public const int wvGraph = 2131296419;

            // aapt resource value: 0x7f0900a4
            public const int wvSteps = 2131296420;

            // aapt resource value: 0x7f0900a5
            public const int zoomIn = 2131296421;

            // aapt resource value: 0x7f0900a6
            public const int zoomOut = 2131296422;

            // aapt resource value: 0x7f0900a7
            public const int zoomReset = 2131296423;

            static Id() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Id() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7f0c0000
            public const int About = 2131492864;

            // aapt resource value: 0x7f0c0001
            public const int aboutPrivacy = 2131492865;

            // aapt resource value: 0x7f0c0002
            public const int aboutTerms = 2131492866;

            // aapt resource value: 0x7f0c0003
            public const int account = 2131492867;

            // aapt resource value: 0x7f0c0004
            public const int adapter_examples = 2131492868;

            // aapt resource value: 0x7f0c0005
            public const int camera_photo = 2131492869;

            // aapt resource value: 0x7f0c0006
            public const int CameraActivity = 2131492870;

            // aapt resource value: 0x7f0c0007
            public const int CameraPermissionDialog = 2131492871;

            // aapt resource value: 0x7f0c0008
            public const int CameraPermissionTitleStub = 2131492872;

            // aapt resource value: 0x7f0c0009
            public const int dialog_custom_title = 2131492873;

            // aapt resource value: 0x7f0c000a
            public const int dialog_forgot_password = 2131492874;

            // aapt resource value: 0x7f0c000b
            public const int dialog_forgot_password_check_email = 2131492875;

            // aapt resource value: 0x7f0c000c
            public const int dialog_periodictable = 2131492876;

            // aapt resource value: 0x7f0c000d
            public const int dialog_progress = 2131492877;

            // aapt resource value: 0x7f0c000e
            public const int dialog_survey = 2131492878;

            // aapt resource value: 0x7f0c000f
            public const int dialog_trig = 2131492879;

            // aapt resource value: 0x7f0c0010
            public const int dialog_trig_title = 2131492880;

            // aapt resource value: 0x7f0c0011
            public const int dialog_webview = 2131492881;

            // aapt resource value: 0x7f0c0012
            public const int DialogLogin = 2131492882;

            // aapt resource value: 0x7f0c0013
            public const int ErrorDialog = 2131492883;

            // aapt resource value: 0x7f0c0014
            public const int ErrorTitleStub = 2131492884;

            // aapt resource value: 0x7f0c0015
            public const int ExamplesActivity = 2131492885;

            // aapt resource value: 0x7f0c0016
            public const int facebook_button = 2131492886;

            // aapt resource value: 0x7f0c0017
            public const int fragment_element_form = 2131492887;

            // aapt resource value: 0x7f0c0018
            public const int GraphGesture = 2131492888;

            // aapt resource value: 0x7f0c0019
            public const int include_new_account = 2131492889;

            // aapt resource value: 0x7f0c001a
            public const int include_upgrade_with_tutor = 2131492890;

            // aapt resource value: 0x7f0c001b
            public const int kbd_periodictable = 2131492891;

            // aapt resource value: 0x7f0c001c
            public const int layout_body_upgrade = 2131492892;

            // aapt resource value: 0x7f0c001d
            public const int LearnMoreTutoringDialog = 2131492893;

            // aapt resource value: 0x7f0c001e
            public const int MainDrawerLayout = 2131492894;

            // aapt resource value: 0x7f0c001f
            public const int MathPix = 2131492895;

            // aapt resource value: 0x7f0c0020
            public const int matrix_dialog = 2131492896;

            // aapt resource value: 0x7f0c0021
            public const int matrix_dialog_title = 2131492897;

            // aapt resource value: 0x7f0c0022
            public const int MlpOverlay = 2131492898;

            // aapt resource value: 0x7f0c0023
            public const int MlpOverlayEmail = 2131492899;

            // aapt resource value: 0x7f0c0024
            public const int NoConnection = 2131492900;

            // aapt resource value: 0x7f0c0025
            public const int Notifications = 2131492901;

            // aapt resource value: 0x7f0c0026
            public const int password = 2131492902;

            // aapt resource value: 0x7f0c0027
            public const int RateSolutionDialog = 2131492903;

            // aapt resource value: 0x7f0c0028
            public const int RateTitleStub = 2131492904;

            // aapt resource value: 0x7f0c0029
            public const int sign_up_required_popup = 2131492905;

            // aapt resource value: 0x7f0c002a
            public const int SignInUpAcitivty_legacy = 2131492906;

            // aapt resource value: 0x7f0c002b
            public const int splash = 2131492907;

            // aapt resource value: 0x7f0c002c
            public const int store_rating_confirmation_popup = 2131492908;

            // aapt resource value: 0x7f0c002d
            public const int syvilin_xforms_wrapper = 2131492909;

            // aapt resource value: 0x7f0c002e
            public const int SyvilinRatingView = 2131492910;

            // aapt resource value: 0x7f0c002f
            public const int topic_dialog = 2131492911;

            // aapt resource value: 0x7f0c0030
            public const int topic_dialog_title = 2131492912;

            // aapt resource value: 0x7f0c0031
            public const int TopicSurveyDialog = 2131492913;

            // aapt resource value: 0x7f0c0032
            public const int Tutorial = 2131492914;

            // aapt resource value: 0x7f0c0033
            public const int view_googlesigninbutton = 2131492915;

            // aapt resource value: 0x7f0c0034
            public const int ViewSteps = 2131492916;

            static Layout() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Menu {
            
            // aapt resource value: 0x7f0d0000
            public const int drawer_menu = 2131558400;

            // aapt resource value: 0x7f0d0001
            public const int ProblemActions = 2131558401;

            static Menu() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Menu() {
            }
        }
        
        public partial class Mipmap {
            
            // aapt resource value: 0x7f0e0000
            public const int ic_launcher = 2131623936;

            static Mipmap() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Mipmap() {
            }
        }
        
        public partial class Style {
            
            // aapt resource value: 0x7f100000
            public const int AlertDialogStyle = 2131755008;

            // aapt resource value: 0x7f100001
            public const int AlertDialogTranslucent = 2131755009;

            // aapt resource value: 0x7f100002
            public const int AppTheme_Dialog = 2131755010;

            // aapt resource value: 0x7f100003
            public const int ButtonStyle = 2131755011;

            // aapt resource value: 0x7f100004
            public const int RadioButtonStandardNoFade = 2131755012;

            // aapt resource value: 0x7f100005
            public const int Theme_Syvilin = 2131755013;

            // aapt resource value: 0x7f100006
            public const int Theme_Syvilin_Dialog_Phone = 2131755014;

            // aapt resource value: 0x7f100007
            public const int Theme_Syvilin_Overlay = 2131755015;

            // aapt resource value: 0x7f100008
            public const int Tutorial = 2131755016;

            static Style() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
        
        public partial class Styleable {
            
            public static int[] ActionBar;
            public static int[] ActionBarLayout;
            public static int[] ActionMenuItemView;
            public static int[] ActionMenuView;
            public static int[] ActionMode;
            public static int[] ActivityChooserView;
            public static int[] AdsAttrs;
            public static int[] AlertDialog;
            public static int[] AnimatedStateListDrawableCompat;
            public static int[] AnimatedStateListDrawableItem;
            public static int[] AnimatedStateListDrawableTransition;
            public static int[] AppBarLayout;
            public static int[] AppBarLayoutStates;
            public static int[] AppBarLayout_Layout;
            public static int[] AppCompatImageView;
            public static int[] AppCompatSeekBar;
            public static int[] AppCompatTextHelper;
            public static int[] AppCompatTextView;
            public static int[] AppCompatTheme;
            public static int[] BottomAppBar;
            public static int[] BottomNavigationView;
            public static int[] BottomSheetBehavior_Layout;
            public static int[] ButtonBarLayout;
            public static int[] CardView;
            public static int[] Chip;
            public static int[] ChipGroup;
            public static int[] CollapsingToolbarLayout;
            public static int[] CollapsingToolbarLayout_Layout;
            public static int[] ColorStateListItem;
            public static int[] CompoundButton;
            public static int[] com_facebook_like_view;
            public static int[] com_facebook_login_view;
            public static int[] com_facebook_profile_picture_view;
            public static int[] CoordinatorLayout;
            public static int[] CoordinatorLayout_Layout;
            public static int[] DesignTheme;
            public static int[] DrawerArrowToggle;
            public static int[] FloatingActionButton;
            public static int[] FloatingActionButton_Behavior_Layout;
            public static int[] FlowLayout;
            public static int[] FontFamily;
            public static int[] FontFamilyFont;
            public static int[] ForegroundLinearLayout;
            public static int[] GradientColor;
            public static int[] GradientColorItem;
            public static int[] LinearLayoutCompat;
            public static int[] LinearLayoutCompat_Layout;
            public static int[] ListPopupWindow;
            public static int[] LoadingImageView;
            public static int[] MaterialButton;
            public static int[] MaterialCardView;
            public static int[] MaterialComponentsTheme;
            public static int[] MediaRouteButton;
            public static int[] MenuGroup;
            public static int[] MenuItem;
            public static int[] MenuView;
            public static int[] NavigationView;
            public static int[] PopupWindow;
            public static int[] PopupWindowBackgroundState;
            public static int[] RecycleListView;
            public static int[] RecyclerView;
            public static int[] ScrimInsetsFrameLayout;
            public static int[] ScrollingViewBehavior_Layout;
            public static int[] SearchView;
            public static int[] SignInButton;
            public static int[] Snackbar;
            public static int[] SnackbarLayout;
            public static int[] Spinner;
            public static int[] StateListDrawable;
            public static int[] StateListDrawableItem;
            public static int[] SwitchCompat;
            public static int[] TabItem;
            public static int[] TabLayout;
            public static int[] TextAppearance;
            public static int[] TextInputLayout;
            public static int[] ThemeEnforcement;
            public static int[] Toolbar;
            public static int[] View;
            public static int[] ViewBackgroundHelper;
            public static int[] ViewStubCompat;
        }
    }
}
#pragma warning restore 1591
