/*
 * Values of the operator setting ElectronicTicket, stored as an int in the operator menu save.
 * OperatorMenu.IsElectronicTicket is true for PAPER_TICKET_REDEMPTION, and then ArcadeManager turns
 * the feeder events off; the reset value 1 keeps them on.
 */
namespace DRAVATRO
{
    public enum ElectronicRedemption
    {
        PAPER_TICKET_REDEMPTION = 0,
    }
}
