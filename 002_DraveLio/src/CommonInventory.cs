/*
 * Keeps the player's common item counts, grouped first by goods type and then by item ID. Every
 * operation takes the type from the item's table property via GameBridge, so an ID with no
 * property lands in the None bucket. Init overwrites counts from the login response without side
 * effects. Add and AddList also push rune, LT core and clear-ticket changes out to the alarm, menu
 * and user state.
 */
using System.Collections.Generic;

public class CommonInventory
{
    #region enum
    /// <summary>
    /// Table GOODS_TYPE values are cast straight to this enum, so numbers not listed here still
    /// form their own buckets.
    /// </summary>
    public enum Type
    {
        None        = -1,

        Matrial     = 28,
        RuneUpgrade = 31,
    }

    /// <summary>
    /// Add checks LT_CORE and Clear_Ticket by exact ID to refresh the menu display and the user's
    /// ticket count.
    /// </summary>
    public const int LT_CORE        = 10101; // LT_Core

    public const int Training_Ticket1  = 10201;
    public const int Training_Ticket2  = 10202;
    public const int Training_Ticket3  = 10203;
    public const int Training_Ticket4  = 10204;
    public const int Training_Ticket5  = 10205;

    public const int Clear_Ticket   = 10301;

    public const int Rune_Upgraed1   = 20101;
    public const int Rune_Upgraed2   = 20102;
    public const int Rune_Upgraed3   = 20103;
    public const int Rune_Upgraed4   = 20104;
    public const int Rune_Upgraed5   = 20105;

    #endregion

    #region Data
    /// <summary>
    /// The outer key is the goods type and the inner key is the item ID.
    /// </summary>
    private Dictionary< Type, Dictionary< int, CommonItem > > list = new Dictionary< Type, Dictionary< int, CommonItem > >();
    /// <summary>
    /// Reading a missing type creates and stores an empty bucket, so even plain lookups of unknown
    /// types add entries to list.
    /// </summary>
    public Dictionary< int, CommonItem > this[ Type _type ]
    {
        get
        {
            if( list.ContainsKey( _type ) )
            {
                return list[ _type ];
            }

            Dictionary< int, CommonItem > result = new Dictionary< int, CommonItem >();
            list[ _type ] = result;
            return result;
        }
    }
    #endregion

    #region Item Method
    public void Clear()
    {
        list.Clear();
    }

    /// <summary>
    /// Sums item quantities, not entries: two items with counts 3 and 4 give 7.
    /// </summary>
    public int GetSlotCount( Type _type )
    {
        Dictionary< int, CommonItem > sub_list = this[ _type ];

        int count = 0;
        foreach( CommonItem item in sub_list.Values )
        {
            count += item.Count;
        }
        return count;
    }

    public static Type GetItemType( int _id )
    {
        CommonItemProperty property = GameBridge.GetCommonItemProperty( _id );
        if( property != null )
        {
            return (Type)property.GOODS_TYPE.Value;
        }
        return Type.None;
    }

    public int GetItemCount( int _id )
    {
        Type type = GetItemType( _id );

        Dictionary< int, CommonItem > sub_list = this[ type ];

        if( sub_list.ContainsKey( _id ) )
        {
            return sub_list[ _id ].Count;
        }

        return 0;
    }

    public CommonItem GetItem( int _id )
    {
        Type type = GetItemType( _id );

        Dictionary< int, CommonItem > sub_list = this[ type ];

        if( sub_list.ContainsKey( _id ) )
        {
            return sub_list[ _id ];
        }

        return null;
    }

    /// <summary>
    /// Replaces the count instead of adding to it, and triggers none of Add's notifications.
    /// </summary>
    public void SetItem( int _id, int count )
    {
        Type type = GetItemType( _id );

        Dictionary< int, CommonItem > sub_list = this[ type ];

        if( sub_list.ContainsKey( _id ) )
        {
            sub_list[ _id ].Count = count;
            return;
        }

        sub_list.Add( _id, new CommonItem( _id, count ) );
    }


    /// <summary>
    /// 아이템을 인벤토리에 넣은다.(로그인시 사용)
    /// </summary>
    public void AddList( IRewardCommonItem[] _reward )
    {
        for( int i = 0, max = _reward.Length; i < max; i++ )
        {
            IRewardCommonItem item = _reward[ i ];

            Add( item.RewardID, item.RewardCount );
        }
    }

    /// <summary>
    /// 상태갱신(아이템 획득/사용)시 사용
    /// </summary>
    public bool Add( int _id, int count )
    {
        Type type = GetItemType( _id );

        Dictionary< int, CommonItem > sub_list = this[ type ];

        CommonItem item = null;

        // No lower bound is applied, so a count can go negative, and an entry at zero stays in its
        // bucket.
        if( sub_list.TryGetValue( _id, out item ) )
        {
            item.Count += count;
        }
        else
        {
            item = new CommonItem( _id, count );
            sub_list.Add( _id, item );
        }

        // Rune upgrade items pass the alarm the delta count, not the new total.
        if( type == Type.RuneUpgrade )
        {
            MainSystem.alarm.Rune.AddById( _id, count );
            MainSystem.alarm.CheckDeckNews();
        }

        if( _id == LT_CORE )
        {
            if( MainSystem.ui.main.Menu != null )
                MainSystem.ui.main.Menu.SetLtCore( item.Count );
        }
        else if( _id == Clear_Ticket )
        {
            MainSystem.user.ClearTicket = item.Count;
        }

        return true;
    }

    /// <summary>
    /// Removes exactly one unit through Add, so Add's notifications still fire.
    /// </summary>
    public bool Remove( int _id )
    {
        Add( _id, -1 );
        return true;
    }

    public bool Remove( long[] _id )
    {
        for( int i = 0, max = _id.Length ; i < max ; i++ )
        {
            // Each long ID is narrowed to int. Adding the negated current count sets it to zero,
            // for example 7 plus -7.
            int id = (int)_id[ i ];
            Add( id, -GetItemCount( id ) );
        }
        return true;
    }



    /// <summary>
    /// Each entry overwrites the stored count, so a repeated item_id keeps the last quantity.
    /// </summary>
    public void Init( WWWResponse.Login.Item[] _list )
    {
        for( int i = 0, max = _list.Length ; i < max ; i++ )
        {
            WWWResponse.Login.Item item = _list[ i ];
            SetItem( item.item_id, item.item_qty );
        }
    }
    #endregion



    public class CommonItem
    {
        private CommonItemProperty property;
        public CommonItemProperty Property
        {
            get
            {
                return property;
            }
        }

        private RuneInfoProperty infoProperty;
        public RuneInfoProperty InfoProperty
        {
            get
            {
                return infoProperty;
            }
        }

        /// <summary>
        /// Count reads and writes go through this wrapper's Value.
        /// </summary>
        private NmInt count;
        public int Count
        {
            get
            {
                return count.Value;
            }
            set
            {
                count.Value = value;
            }
        }

        public CommonItem( int _id, int _count )
        {
            count = new NmInt( _count );

            // infoProperty is looked up only when the item has a table property, using its
            // REFERENCE_KEY. Otherwise both stay null.
            property = GameBridge.GetCommonItemProperty( _id );

            if( property != null )
            {
                infoProperty = GameBridge.GetRuneInfoProperty( property.REFERENCE_KEY );
            }
        }
    }
}

/// <summary>
/// 아이템 테이블 필드
/// </summary>
public class CommonItemProperty : IProperty< int >
{
    public NmIntImpl  ITEM_ID;
    public NmIntImpl  GOODS_TYPE;
    public string     RESOURCE;
    public string     ICON_RESOURCE;
    public string     TEXT_KEY;
    public int        REFERENCE_KEY;

    /// <summary>
    /// Resolved through StringTable on every read, with no caching.
    /// </summary>
    public string NAME
    {
        get
        {
            return StringTable.Get( TEXT_KEY );
        }
    }

    #region IProperty< int > Members

    /// <summary>
    /// ITEM_ID is converted to int implicitly.
    /// </summary>
    public int GetKey()
    {
        return ITEM_ID;
    }

    #endregion
}
