/*
 * Data classes for an HTTP reply describing software records, a usage record, and a bindable
 * pin-enable entry. HttpSoftInfo wraps a status code, message and time around HttpSoftInfoData,
 * which holds paging counters and rows of version, ad and notice fields. String fields start empty
 * and nested objects and lists are created up front, so a new instance leaves none of them null.
 */
using System.Collections.Generic;

namespace publicType
{
	public partial class HttpSoftInfo
	{
		/// <summary>
		/// code starts at 1 until a value is assigned.
		/// </summary>
		public int code = 1;

		public string msg = "";

		public string time = "";

		public HttpSoftInfoData data = new HttpSoftInfoData();
	}
	public class HttpSoftInfoData
    {
		public int total;

		public int per_page;

		public int current_page;

		public int last_page;

		public List<HttpSoftInfoRows> rows = new List<HttpSoftInfoRows>();
	}
    public partial class HttpSoftInfoRows
    {
		public int id;

		public string title = "";

		public string active = "";

		public string softversion = "";

		public string firmversion = "";

		public int adwidth;

		public int adheight;

		public string adimages = "";

		public string adlinks = "";

		public string notices = "";

		public string noticelinks = "";
	}
	public class HttpSoftUseDef
	{
		public int createtime;

		public int holdtim;

		public int ut;

		public string ip = "";

		public string title = "";

		public string actived = "";

		public string softversion = "";

		public string firmversion = "";

		public string osversion = "";

		public string eventtrackjson = "";
	}
	public class PinEnableInfoType : ObservableObject
	{
		private PinTypeDef _Type;

		private bool _Enable = true;

		public PinTypeDef Type
		{
			get
			{
				return _Type;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// Passes the backing field by reference, together with the result of
				// GetRaisePropertyChanged and the property name, so the write and its change
				// notification go through one call.
				NotifyPropertyExtensions.SetProperty(this, ref _Type, value, GetRaisePropertyChanged(), nameof(Type));
			}
		}

		public bool Enable
		{
			get
			{
				return _Enable;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				NotifyPropertyExtensions.SetProperty(this, ref _Enable, value, GetRaisePropertyChanged(), nameof(Enable));
			}
		}
	}
}
