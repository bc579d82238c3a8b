/*
 * Pair of a notification id and a use flag. Both are set only by the constructors, are read-only
 * afterwards, and are printed by ToString.
 */
namespace DraveLio
{
    public class UsePush
    {
        private int notificationId;
        private bool isUse;

        public int NotificationID
        {
            get { return notificationId; }
        }

        public bool IsUse
        {
            get { return isUse; }
        }

        /// <summary>
        /// Defaults to id 0 with the flag on.
        /// </summary>
        public UsePush()
        {
            this.notificationId = 0;
            this.isUse = true;
        }

        public UsePush(int notificationId, bool isUse)
        {
            this.notificationId = notificationId;
            this.isUse = isUse;
        }

        public override string ToString()
        {
            return "[UsePush] notificationId(" + notificationId + "), isUse(" + isUse + ")";
        }
    }
}
