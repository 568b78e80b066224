/*
 * Button events of the I/O board, queued by KaboomAdrioFxPlusFourFeeders from the keypad and
 * player-button bit masks and raised through OnKeyEvent. Each button has a PRESS and a RELEASE
 * event. The order follows the board bits: keypad bit 0 operator, 1 down, 2 select, 3 up (bits 1
 * to 3 also give the attack of players 1 to 3), then per player the button bits down, up, left,
 * right.
 */
public class KaboomButton
{
    public enum Button : ushort
    {
        BUTTON_OPERATOR_PRESS = 0,
        BUTTON_OPERATOR_RELEASE,
        BUTTON_DOWN_PRESS,
        BUTTON_DOWN_RELEASE,
        BUTTON_SELECT_PRESS,
        BUTTON_SELECT_RELEASE,
        BUTTON_UP_PRESS,
        BUTTON_UP_RELEASE,

        BUTTON_PLAYER1_ATTACK_PRESS,
        BUTTON_PLAYER1_ATTACK_RELEASE,
        BUTTON_PLAYER1_DOWN_PRESS,
        BUTTON_PLAYER1_DOWN_RELEASE,
        BUTTON_PLAYER1_UP_PRESS,
        BUTTON_PLAYER1_UP_RELEASE,
        BUTTON_PLAYER1_LEFT_PRESS,
        BUTTON_PLAYER1_LEFT_RELEASE,
        BUTTON_PLAYER1_RIGHT_PRESS,
        BUTTON_PLAYER1_RIGHT_RELEASE,

        BUTTON_PLAYER2_ATTACK_PRESS,
        BUTTON_PLAYER2_ATTACK_RELEASE,
        BUTTON_PLAYER2_DOWN_PRESS,
        BUTTON_PLAYER2_DOWN_RELEASE,
        BUTTON_PLAYER2_UP_PRESS,
        BUTTON_PLAYER2_UP_RELEASE,
        BUTTON_PLAYER2_LEFT_PRESS,
        BUTTON_PLAYER2_LEFT_RELEASE,
        BUTTON_PLAYER2_RIGHT_PRESS,
        BUTTON_PLAYER2_RIGHT_RELEASE,

        BUTTON_PLAYER3_ATTACK_PRESS,
        BUTTON_PLAYER3_ATTACK_RELEASE,
        BUTTON_PLAYER3_DOWN_PRESS,
        BUTTON_PLAYER3_DOWN_RELEASE,
        BUTTON_PLAYER3_UP_PRESS,
        BUTTON_PLAYER3_UP_RELEASE,
        BUTTON_PLAYER3_LEFT_PRESS,
        BUTTON_PLAYER3_LEFT_RELEASE,
        BUTTON_PLAYER3_RIGHT_PRESS,
        BUTTON_PLAYER3_RIGHT_RELEASE,
    }
}
