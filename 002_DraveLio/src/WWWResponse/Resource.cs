using System;

namespace WWWResponse
{
    /// <summary>
    /// Balance-only base for rune replies; it implements IBalanceResource.
    /// </summary>
    [Serializable]
    public class Resource : Empty, IBalanceResource
    {
        #region LOAD_PARAM
        /// <summary> 기본 재화 balance </summary>
        public long Gold    { get { return balance_gold; } }

        /// <summary> 기본 재화 balance </summary>
        public long Cash    { get { return balance_cash; } }

        /// <summary> 기본 재화 balance </summary>
        public long Mileage { get { return balance_mileage; } }

        // 기본 재화 balance
        public long balance_gold = -9223372036854775808L;
        /// <summary>
        /// Starts at long.MinValue, which cannot be a real balance, so a value still at
        /// long.MinValue means the reply carried no balance.
        /// </summary>
        public long balance_cash = -9223372036854775808L;
        /// <summary>
        /// Check against long.MinValue before replacing the stored balance.
        /// </summary>
        public long balance_mileage = -9223372036854775808L;
        #endregion LOAD_PARAM
    }
}
