/*
 * Values of the operator setting ElectronicTicket, stored as an int in the operator menu save.
 * OperatorMenu.IsElectronicTicket is true for any other value, and then ArcadeManager turns the
 * feeder events off; the reset value 1 is PAPER_TICKET_REDEMPTION and keeps them on.
 */
namespace DRAVATRO
{
    public enum ElectronicRedemption
    {
        PAPER_TICKET_REDEMPTION = 1,
    }
}
