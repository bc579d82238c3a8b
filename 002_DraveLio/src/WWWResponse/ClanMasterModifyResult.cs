namespace WWWResponse
{
    /// <summary>
    /// The values of ClanInfoDetail.MasterChange.master_modify_flag: UP when the clan master has
    /// been handed to another member (next_master_usn), whose grade rises to leader.
    /// </summary>
    public static class ClanMasterModifyResult
    {
        public static class ModifyFlag
        {
            public const int UP = 1;
        }
    }
}
