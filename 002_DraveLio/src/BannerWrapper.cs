/// <summary>
/// Holds one banner's server fields and a lifecycle state. SetData copies the fields and classifies
/// them by server time: at or past end_time gives Invalid, at or before start_time gives Waiting,
/// otherwise Progression. State re-classifies on every read. IsInvalid reads the stored state and
/// is true for None (the default, or after Invalidate) or Invalid.
/// </summary>
public class BannerWrapper
{
	private BannerState state;
	
	public BannerState State {
		get {
			this.CheckInvalidatedData();
			return this.state;
		}
	}

	public bool IsInvalid {
		get { return BannerState.None == this.state || BannerState.Invalid == this.state; }
	}

	public int sn;
	public int key;
	public long start_time;
	public long end_time;
	public string image;
	public string desc;
	public string title;
	public string url;
	public int sort;

	public void Invalidate()
	{
		this.state = BannerState.None;
	}

	public void CheckInvalidatedData()
	{
		if (TimerManager.currServerTime >= this.end_time)
		{
			this.state = BannerState.Invalid;
			return;
		}

		if (TimerManager.currServerTime <= this.start_time)
		{
			this.state = BannerState.Waiting;
			return;
		}
		
		this.state = BannerState.Progression;
	}
	
	public void SetData(WWWResponse.RefreshRollingBanner.BannerInfo _data)
	{
		this.sn = _data.sn;
		this.start_time = _data.start_time;
		this.end_time = _data.end_time;

		this.key = _data.link_id;
		this.image = _data.img_name;
		this.desc = _data.banner_desc;
		this.title = _data.banner_title;
		this.url = _data.link_url;
		this.sort = _data.sort;

		this.CheckInvalidatedData();
	}
}
