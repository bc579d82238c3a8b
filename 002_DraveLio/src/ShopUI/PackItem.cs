using System;

namespace ShopUI
{
    /// <summary>
    /// A card pack waiting in a pack slot: locked until its unlock time, then opening, then
    /// opened. Opening it early costs Price in cash.
    /// </summary>
    public class PackItem
    {
        public int PackId;
        public int Price;
        public PackStateEnum StateType;

        public event Action<PackItem> OnStatusChangeEvent;

        /// <summary>
        /// Asks the server to open the slot; once it answers, the pack is opened and the listeners
        /// are told.
        /// </summary>
        public void Open()
        {
            WWWHelper.OpenMissionSlot(response =>
            {
                if (WWWError.IsSuccess(response))
                {
                    StateType = PackStateEnum.Opened;
                    if (OnStatusChangeEvent != null)
                        OnStatusChangeEvent(this);
                }
                return true;
            });
        }
    }
}
