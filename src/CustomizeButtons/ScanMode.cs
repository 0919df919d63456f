namespace CustomizeButtons
{
    /// <summary>
    /// Values of TSA2012Para.ScanMode and VSA2017Para.ScanMode; AllButtons.ScanMode holds their
    /// captions in the same order.
    /// </summary>
    public enum ScanMode
    {
        Normal,
        Single
    }
}
