/*
 * Frame direction: receive is 0, transmit is 1, and both is 2.
 */
namespace CmnDSValueAccessCore
{
    public enum eDirection
    {
        RX = 0,
        TX = 1,
        TXRX = 2,
    }
}
