/*
 * Names the sprites of each texture atlas the game uses, one nested enum per atlas. Each enum is
 * tagged through AtlasAsset with that atlas's content path, and its member names stand for sprites
 * within that atlas. AVATAR, AVATAR_GUI, Common, Gradients, InGameGUI and TutorialGUI set
 * IsGlobalAsset to true, while Expansions, KingcroakAnim and Loading leave it unset.
 */
using WaveEngine.Extensions.Resources;

namespace DBM.Resources
{
    public class Atlas
    {
        /// <summary>
        /// These paths are full literals, not built from Directories.CONTENT. Moving the content
        /// root means editing these constants as well as Directories.
        /// </summary>
        private const string COMMON_INGAME = "Content/Assets/Common/INGAME";
        private const string COMMON_NAVIGATION = "Content/Assets/Common/NAVIGATION";
        private const string COMMON_GRADIENTS = "Content/Assets/Common/GRADIENTS";
        private const string COMMON_AVATAR = "Content/Assets/Common/AVATAR";
        private const string COMMON_TUTORIAL = "Content/Assets/Common/TUTORIAL";
        private const string KINGCROAK_TUTORIAL = "Content/Assets/Tutorial/kingcroak";
        private const string LOADING_SCREEN = "Content/Assets/Loading/LOADING_SCREEN";
        private const string DECKEXPANSION = "Content/Assets/EXPANSIONS";
        
        /// <summary>
        /// AVATAR and AVATAR_GUI both point at the same COMMON_AVATAR path. The avatar_ and
        /// leg_avatar_ entries live here, and the background and none entries live in AVATAR_GUI.
        /// </summary>
        [AtlasAsset(Path = COMMON_AVATAR, IsGlobalAsset = true)]
        public enum AVATAR
        {
            avatar_anererak,
            avatar_cerebellus,
            avatar_cleopatra,
            avatar_croak,
            avatar_draculord,
            avatar_gorgona,
            avatar_robobo,
            avatar_seducia,
            avatar_xyzax,
            leg_avatar_brothers_wise,
            leg_avatar_elicon,
            leg_avatar_hellcow,
            leg_avatar_jarin,
            leg_avatar_kawnee,
            leg_avatar_kirax,
            leg_avatar_scythe,
        }

        [AtlasAsset(Path = COMMON_AVATAR, IsGlobalAsset = true)] 
        public enum AVATAR_GUI
        {
            avatar_bg,
            avatar_bg_selected,
            avatar_none
        }

        /// <summary>
        /// Despite its name, Common reads from the NAVIGATION atlas, not from the
        /// Directories.COMMON folder.
        /// </summary>
        [AtlasAsset(Path = COMMON_NAVIGATION, IsGlobalAsset = true)]
        public enum Common
        {
            avatars_bg,
            back_bt,
            back_bt_pressed,
            bg_bt_multi,
            bg_bt_multi_pressed,
            bg_number,
            big_button,
            big_button_selected,
            bm_logo,
            bm_logo_legend,
            boss_icon,
            boss_multi_icon,
            button,
            button_pressed,
            inapp_icon,
            intro_quit_btn,
            intro_quit_btn_pressed,
            intro_start_btn,
            intro_start_btn_pressed,
            ok_bt,
            ok_bt_pressed,
            options_bt,
            options_bt_pressed,
            options_icon,
            settings_bt,
            settings_slider_bar,
            settings_slider_button,
            settings_slider_separator,
            wave_logo_creditos,
            logo,
            logo_legendary
        }

        /// <summary>
        /// DECKEXPANSION points at the EXPANSIONS folder directly under Content/Assets, not under
        /// Common like the INGAME, NAVIGATION, GRADIENTS, AVATAR and TUTORIAL atlases.
        /// </summary>
        [AtlasAsset(Path = DECKEXPANSION)]
        public enum Expansions
        {
            bg_expansion,
            bg_expansion_selected,
            blocked_band,
            buy_now_band,
            center_panel,
            close_panel,
            close_panel_pressed,
            coming_soon_band,
            fg_cover_unlocked,
            full_game_front,
            hh_cover_unlocked,
            hidden_heroes_front,
            left_panel,
            power_up_pack_front,
            right_panel,
            the_players_choice_front,
            tools_of_hero_front,
            le_cover_unlocked,
            pc_cover_unlocked,
            pp_cover_unlocked,
            thk_cover_unlocked
        }

        /// <summary>
        /// Names are kept exactly as they stand, including the two PascalCase entries, MenuLogo and
        /// MenuLogoLegendary, among the lower-case ones.
        /// </summary>
        [AtlasAsset(Path = COMMON_GRADIENTS, IsGlobalAsset = true)]
        public enum Gradients
        {
            bg_lu_shine_cuarto,
            bg_txt,
            boss_icon_legend,
            candle,
            health_room_icon_glow,
            icon_adventure_phase,
            icon_build_phase,
            logo_small,
            logo_small_legend,
            monster_eyes,
            sandclock_icon,
            torch,
            winner_bg,
            winner_boss_shine,
            winner_soul_shine,
            MenuLogo,
            MenuLogoLegendary
        }

        /// <summary>
        /// The largest list. Pressed and unpressed button states are separate members, and the
        /// treasure icons exist in plain and mp_ forms, each with an _empty variant.
        /// </summary>
        [AtlasAsset(Path = COMMON_INGAME, IsGlobalAsset = true)]
        public enum InGameGUI
        {
            action_bubble,
            action_bubble_effect,
            adventure_phase,
            bg_boss_detail,
            bg_boss_profile_selected_red,
            bg_boss_profile_selected_yellow,
            bg_bottom,
            bg_levelup_panel,
            bg_player_turn_panel,
            bg_position_exp,
            bg_top,
            bg_treasures_boss_profile,
            bosses_tombstone,
            boss_globe,
            boss_icon,
            bt_apply_effects,
            bt_apply_effects_pressed,
            bt_options,
            bt_options_pressed,
            build_phase,
            bait_phase,
            card_border_ability_glow,
            card_border_ability_pulse,
            card_border_green_glow,
            card_border_green_glow_scaled,
            card_border_red,
            card_border_red_scaled,
            card_border_yellow,
            card_border_yellow_glow,
            card_border_yellow_glow_scaled,
            card_border_yellow_scaled,
            card_gallery_top,
            card_shadow,
            card_slot,
            challenger_panel_selected_red,
            challenger_panel_selected_yellow,
            continue_button,
            continue_button_pressed,
            discard_pile,
            discard_pile_bg,
            discard_pile_legend,
            done_button_pulse,
            done_button_timer,
            done_button_timer_pressed,
            done_button_unlimited,
            done_button_unlimited_pressed,
            epic_heroes_in_town_top,
            frozzen_card,
            go,
            go_button,
            go_button_pressed,
            go_pressed,
            halt_button,
            halt_button_pressed,
            halt_button_pulse,
            health_hero_buff_icon,
            health_hero_icon,
            health_hero_trans_icon,
            health_room_icon,
            counter_icon,
            heroes_in_town_top,
            icon_death_profile,
            icon_treasure_cleric,
            icon_treasure_cleric_empty,
            icon_treasure_fighter,
            icon_treasure_fighter_empty,
            icon_treasure_mage,
            icon_treasure_mage_empty,
            icon_treasure_thief,
            icon_treasure_thief_empty,
            is_playing_bubble,
            is_playing_bubble_effect,
            levelup_bt,
            levelup_bt_pressed,
            mp_icon_treasure_cleric,
            mp_icon_treasure_cleric_empty,
            mp_icon_treasure_fighter,
            mp_icon_treasure_fighter_empty,
            mp_icon_treasure_mage,
            mp_icon_treasure_mage_empty,
            mp_icon_treasure_thief,
            mp_icon_treasure_thief_empty,
            my_rooms_bt,
            my_rooms_bt_inactive,
            my_rooms_bt_pressed,
            my_spells_bt,
            my_spells_bt_inactive,
            my_spells_bt_pressed,
            passall,
            passall_pressed,
            pass_button,
            pass_button_pressed,
            pass_button_timer,
            pass_button_timer_pressed,
            play,
            play_pressed,
            rooms_icon,
            room_icon_advanced_monster,
            room_icon_advanced_trap,
            room_icon_monster,
            room_icon_trap,
            souls_icon,
            souls_icon_empty,
            spells_icon,
            timebar_bg,
            timebar_clock,
            top_globe,
            total_damage,
            unknow_boss_character,
            vertical_line,
            winner_txt,
            wound_icon,
            wound_icon_empty,
            legendary_bar,
            _87_0,
            heroes_atown_top,
            card_top_type_monster,
            card_top_type_monster_advanced,
            card_top_type_hero,
            card_top_type_hero_advanced,
        }
        
        /// <summary>
        /// The frame names skip numbers (01, 04, 07 up to 24) while their enum values run from 0 to
        /// 8. A member's value gives its position in the sequence, not the number in its name.
        /// </summary>
        [AtlasAsset(Path = KINGCROAK_TUTORIAL)]
        public enum KingcroakAnim
        {
            frame_01,
            frame_04,
            frame_07,
            frame_10,
            frame_13,
            frame_15,
            frame_18,
            frame_21,
            frame_24,
        }
        
        /// <summary>
        /// Reads from the LOADING_SCREEN atlas inside the Loading folder. That folder also holds
        /// the Sprites.Loading background through Directories.LOADING.
        /// </summary>
        [AtlasAsset(Path = LOADING_SCREEN)]
        public enum Loading
        {
            loading,
            rupia_off,
            rupia_on,
        }

        /// <summary>
        /// Tutorial GUI pieces sit under Common and are global. The KingcroakAnim tutorial frames
        /// come from the Tutorial folder without that flag.
        /// </summary>
        [AtlasAsset(Path = COMMON_TUTORIAL, IsGlobalAsset = true)]
        public enum TutorialGUI
        {
            top,
            hand,
            globe_bg_large,
            txt_bg_large,
            txt_bg_long,
            txt_bg_medium,
            boss_tombstone,
            icon_cleric,
            icon_fighter,
            icon_thief,
            icon_mage,
            soul,
            soul_empty,
            soul_glow,
            wound,
            wound_empty
        }
    }
}
