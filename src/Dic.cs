// Dictionary keys: GameDic.tr looks each up by its name as "%name%".
public enum Dic
{
    /// <summary>
    /// Because lookup goes by member name, renaming a member changes the key it fetches, while
    /// reordering or inserting members changes only their numbers and not the text each one finds.
    /// </summary>
    not_enough_gold, pilot_av, rank_icon, price, league_needed, buy_prev_first, ammo_title, missile_title,
    buy_title, unlock_sooner, fighter_needed, gift_used, gift_incorrect, gift_success, inv_main_content,
    inv_content, inv_incorrect_id, inv_used_before, inv_my_code, inv_success, restore_incorrect_id,
    restart_to_take_effect, notif_prize_title, notif_prize_content, ad_not_available, no_connection,
    unexpected_error, unexpected_error_sys, account_locked, app_upgrade_title, app_upgrade_content, sys_ok,
    sys_upgrade, sys_continue, like_this_game, get_prize, install_get_prize, endless_wave, wave_name,
    victory, defeat, to_hangar, lost_connection
}
