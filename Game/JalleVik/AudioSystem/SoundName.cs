/*
 * Serializable enum that gives each sound effect and background music track a fixed integer ID.
 * Effect values run without gaps from 0 to 37 in declaration order, and music values run from 100
 * to 105.
 */
using System;
using UnityEngine;

namespace JalleVik.AudioSystem
{
    /// <summary>
    /// Assets store these explicit numbers, so never renumber a member. Effects take values below
    /// 100 and music starts at 100, so add new effects after 37 and new music after 105.
    /// </summary>
    [Serializable]
    public enum SoundName
    {
        // SFX
        SOUND_EFFECT_CLICK_BUTTON = 0,
        SOUND_EFFECT_POPUP_OPEN = 1,
        SOUND_EFFECT_LUCKY_PAW_RECEIVE = 2,
        SOUND_EFFECT_REWARD_POPUP = 3,
        SOUND_EFFECT_PLANT_POP = 4,
        SOUND_EFFECT_BREAK_TIMER_COMPLETE = 5,
        SOUND_EFFECT_FOCUS_START = 6,
        SOUND_EFFECT_FOCUS_COMPLETE = 7,
        SOUND_EFFECT_FOCUS_CANCEL = 8,
        SOUND_EFFECT_SLIDER_CHANGE = 9,
        SOUND_EFFECT_CHANGE_NAME = 10,
        SOUND_EFFECT_CHANGE_LANGUAGE = 11,
        SOUND_EFFECT_BUTTON_START = 12,

        SOUND_EFFECT_PLAY_BELL = 13,

        SOUND_EFFECT_PLAY_CARDMATCHING = 14,

        SOUND_EFFECT_PLAY_BALLTAB = 15,

        SOUND_EFFECT_PLAY_FAIL = 16,

        SOUND_EFFECT_PLAY_WINRESULT = 17,

        SOUND_EFFECT_PLAY_COINPICKUP = 18,

        SOUND_EFFECT_PLAY_SHOPBUY = 19,

        SOUND_EFFECT_PLAY_CARDFLIP = 20,

        SOUND_EFFECT_PLAY_CARDSHUFFLE = 21,

        SOUND_EFFECT_CARD_HOVER = 22,
        
        SOUND_EFFECT_CARD_COLLISION = 23,
        
        SOUND_EFFECT_SCORE = 24,
        
        SOUND_EFFECT_SCORE_TARGET_WINNER = 25,
        
        SOUND_EFFECT_LOSE = 26,

        SOUND_EFFECT_SHOP = 27,

        /// <summary>
        /// Values follow declaration order rather than feature, so related sounds can be far apart:
        /// POPUP_OPEN is 1 but POPUP_CLOSE is 28.
        /// </summary>
        SOUND_EFFECT_POPUP_CLOSE = 28,
        SOUND_EFFECT_CARD_FLY = 29,
        SOUND_EFFECT_MOVE_CARD = 30,
        SOUND_EFFECT_INGREDIENT_HARVEST = 31,
        SOUND_EFFECT_INGREDIENT_SUCCESS = 32,
        SOUND_EFFECT_COMPOST = 33,
        SOUND_EFFECT_COMPOST_SUCCESS = 34,
        SOUND_EFFECT_SELL_CARDS = 35,
        SOUND_EFFECT_NEXT_DAY = 36,
        /// <summary>
        /// MERGE_ITEM is the highest effect value, so the next effect added takes 38, which still
        /// leaves room below 100.
        /// </summary>
        SOUND_EFFECT_MERGE_ITEM = 37,


        // Music
        BACKGROUND_MUSIC_MAIN_BACKGROUND = 100,
        /// <summary>
        /// The ASMR tracks take 101 to 104, directly after MAIN_BACKGROUND at 100.
        /// </summary>
        BACKGROUND_MUSIC_ASMR_KEYBOARD = 101,
        BACKGROUND_MUSIC_ASMR_PENCIL = 102,
        BACKGROUND_MUSIC_ASMR_WHITE_NOISE = 103,
        BACKGROUND_MUSIC_ASMR_RAIN = 104,
        /// <summary>
        /// MAIN_MENU is the highest music value, so the next music track takes 106.
        /// </summary>
        BACKGROUND_MUSIC_MAIN_MENU = 105,
    }
}
