namespace Application.Enums
{
    /// <summary>
    /// Revenue selection modes of the payment revenue look-up.
    /// </summary>
    public enum Mode
    {
        PayerVal = 1,
        BillVal = 2,
        Optional = 3,
        PayeWhtBackDuty = 4
    }
}
