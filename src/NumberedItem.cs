/*
 * Observable item pairing a name with a number. Each setter hands its backing field, the new
 * value, GetRaisePropertyChanged() and a key string to SetProperty. Name starts as an empty string
 * and Number as zero.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
public class NumberedItem : ObservableObject
{
	public string Name
	{
		get
		{
			return name;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref name, value, GetRaisePropertyChanged(), Module.er<string>(430712252));
		}
	}

	public uint Number
	{
		get
		{
			return this.number;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref this.number, value, GetRaisePropertyChanged(), Module.eo<string>(1344221651));
		}
	}

	private uint number;

	private string name = "";
}
