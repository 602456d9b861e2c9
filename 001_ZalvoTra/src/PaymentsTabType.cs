/*
 * Four payment tab kinds, implicitly numbered zero through three in declared order.
 */
namespace ZalvoTra
{
    public enum PaymentsTabType
    {
        Summary,
        Advice,
        Paid,
        TaxDoc
    }
}
