/*
 * Ids of the sound events. Each name is the event name of a sound in a bank (AudioBank and
 * AudioManager parse event names into this enum), so names must stay equal to the exported event
 * names. NONE is 0, the default of unset references and the fallback for unknown names.
 */
namespace DRAVATRO.Audio
{
    public enum AudioID_Global
    {
        NONE = 0,
        building_floor_collapse,
        enemy_army_helicopter_move_loop,
        enemy_army_tank_move_loop,
        enemy_police_car_move,
        enemy_police_car_move_loop,
        enemy_swat_helicopter_move_loop,
        enemy_swat_paratrooper_landing,
        powerup_appears,
        powerup_collected,
        powerup_idle,
        props_civilian_panic,
        props_fire_hydrant_water_spilling_loop,
        props_neon_sign_broken,
        result_appears,
        result_best_player_george,
        result_best_player_lizzie,
        result_best_player_ralph,
        result_stat_increase_loop,
        result_stat_shown,
        result_tickets_payout,
        ui_beacon_signal_end,
        ui_bonus_win,
        ui_continue_appears,
        ui_continue_countdown,
        ui_countdown,
        ui_countdown_over,
        ui_credit_enough,
        ui_credit_inserted,
        ui_enter_level,
        ui_game_over,
        ui_ingame_countdown,
        ui_ingame_countdown_over,
        ui_level_cleared,
        ui_objective,
        ui_player_joins_george,
        ui_player_joins_lizzie,
        ui_player_joins_ralph,
        ui_threat_level_increases,
        ui_title_monsters_fade_in,
        ui_title_rampage_appears,
    }
}
