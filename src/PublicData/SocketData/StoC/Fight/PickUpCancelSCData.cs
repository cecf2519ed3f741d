namespace PublicData.SocketData.StoC.Fight
{
    /// <summary>
    /// Answer to a pick-up cancel.
    /// </summary>
    public class PickUpCancelSCData
    {
        /// <summary>True when the pick-up was cancelled.</summary>
        public bool IsCancel;
    }
}
