/*
 * Models parameter metadata for binding: ParameterDescriptor carries a parameter's name, error
 * state, descriptor, raw content bytes and optional range or enumeration details, EnumValueItem
 * pairs a numeric value with its text, and ByteValueItem wraps one byte. Property setters on the
 * two larger types write their backing fields through SetProperty rather than assigning directly.
 * Nothing here links IsRange to Range or IsEnum to EnumDesc and EnumValues, so callers keep those
 * pairs consistent.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

public class ByteValueItem : ObservableObject
{

	/// <summary>
	/// A public field, not a property, so writes to it go around SetProperty.
	/// </summary>
	public byte Value;

}

public class ParameterDescriptor : ObservableObject
{
	private ParamError errorType;
	public ParamError ErrorType
	{
		get { return errorType; }
		// NoInlining keeps each setter its own method frame, and GetRaisePropertyChanged is called
		// from inside that frame.
		[MethodImpl(MethodImplOptions.NoInlining)]
		set { this.SetProperty(ref errorType, value, GetRaisePropertyChanged()); }
	}

	private string paramName = "";
	public string ParamName
	{
		get { return paramName; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		set { this.SetProperty(ref paramName, value, GetRaisePropertyChanged()); }
	}

	private ParamDescriptor paramDesc;
	public ParamDescriptor ParamDesc
	{
		get { return paramDesc; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		set { this.SetProperty(ref paramDesc, value, GetRaisePropertyChanged()); }
	}

	/// <summary>
	/// Starts as a one-byte buffer, so a read before any assignment gets a non-null array of length
	/// 1.
	/// </summary>
	private byte[] paramContent = new byte[1];
	public byte[] ParamContent
	{
		get { return paramContent; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		set { this.SetProperty(ref paramContent, value, GetRaisePropertyChanged()); }
	}

	private bool isRange;
	public bool IsRange
	{
		get { return isRange; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		set { this.SetProperty(ref isRange, value, GetRaisePropertyChanged()); }
	}

	private Point2D range;
	public Point2D Range
	{
		get { return range; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		set { this.SetProperty(ref range, value, GetRaisePropertyChanged()); }
	}

	private bool isEnum;
	public bool IsEnum
	{
		get { return isEnum; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		set { this.SetProperty(ref isEnum, value, GetRaisePropertyChanged()); }
	}

	private ShortPair enumDesc;
	public ShortPair EnumDesc
	{
		get { return enumDesc; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		set { this.SetProperty(ref enumDesc, value, GetRaisePropertyChanged()); }
	}

	/// <summary>
	/// A field set once at construction; items are added or removed in place, and the collection
	/// raises its own change events rather than going through SetProperty.
	/// </summary>
	public ObservableCollection<EnumValueItem> EnumValues = new ObservableCollection<EnumValueItem>();
}

public class EnumValueItem : ObservableObject
{
	private uint enumVal;
	public uint EnumVal
	{
		get { return enumVal; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		set { this.SetProperty(ref enumVal, value, GetRaisePropertyChanged()); }
	}



	private string enumStr = "";
	public string EnumStr
	{
		get { return enumStr; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		set { this.SetProperty(ref enumStr, value, GetRaisePropertyChanged()); }
	}


}
