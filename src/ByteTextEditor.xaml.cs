/*
 * Lets a user view and edit a fixed-size byte buffer as text, either as a string or as ItemCount
 * values of ItemSize bytes each, shown as signed, unsigned, floating-point or hex numbers. Every
 * property setter stores its value and calls UpdateView, which sizes the buffer to count times
 * size and renders it into the Editor box. While the user edits, the preview handlers filter typed
 * and pasted characters for the current format. OnLostFocus parses the text into a new byte array
 * and assigns it through Data, which renders it again in normalized form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public partial class ByteTextEditor : UserControl
{
    /// <summary>
    /// UpdateView is not called here, so the box keeps its XAML text until a property is assigned.
    /// </summary>
    public ByteTextEditor()
    {
        InitializeComponent();
    }

    // Value type
    // Default is unsigned
    private FieldType _type = FieldType.TYPE_UINT;
    /// <summary>
    /// Changing the format only re-renders the existing bytes and converts nothing, so a byte FF
    /// shown as 255 when unsigned shows as -1 when signed.
    /// </summary>
    public FieldType Format
    {
        get => _type;
        set
        {
            _type = value;
            UpdateView();
        }
    }

    // Array value count
    // Default is 1
    private int _valCount = 1;
    /// <summary>
    /// Zero or negative counts are raised to 1. Shrinking the count drops trailing bytes in
    /// UpdateView, and growing it again brings back zeros, not the old values.
    /// </summary>
    public int ItemCount
    {
        get => _valCount;
        set
        {
            if (value < 1)
                value = 1;

            _valCount = value;
            UpdateView();
        }
    }

    // Array value size
    // Default is byte_t: 1
    private int _valSize = 1;
    /// <summary>
    /// Also clamped to at least 1. Only sizes 1, 2, 4 and 8 render as numbers, and only 4 and 8 for
    /// floats; any other size shows Invalid.
    /// </summary>
    public int ItemSize
    {
        get => _valSize;
        set
        {
            if (value < 1)
                value = 1;

            _valSize = value;
            UpdateView();
        }
    }

    // Array buffer
    // Default is a single byte
    private byte[] _vals = new byte[1];
    /// <summary>
    /// The array is trimmed or zero-padded at once to ItemCount times ItemSize, so set the count
    /// and size before the data. With the defaults of 1 and 1, assigning 8 bytes keeps only the
    /// first, and a later ItemSize of 8 refills the rest with zeros. An array already of the right
    /// length is kept as the same instance; any other is replaced by a resized copy.
    /// </summary>
    public byte[] Data
    {
        get => _vals;
        set
        {
            _vals = value;
            UpdateView();
        }
    }

    /// <summary>
    /// Reads and writes the box directly; setting it leaves the byte buffer unchanged until
    /// OnLostFocus parses the text.
    /// </summary>
    public string Text
    {
        get => Editor.Text;
        set => Editor.Text = value;
    }

    private void UpdateView()
    {
        if (_type != FieldType.TYPE_STRING)
        {
            // A single numeric value stays on one unwrapped line, while several values wrap and
            // scroll.
            if (_valCount <= 1)
            {
                Editor.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                Editor.TextWrapping = TextWrapping.NoWrap;
            }
            else
            {
                Editor.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                Editor.TextWrapping = TextWrapping.Wrap;
            }

            // Numeric formats take no line breaks and no input method composition, while text mode
            // takes both.
            Editor.AcceptsReturn = false;
            InputMethod.SetIsInputMethodEnabled(Editor, false);
        }
        else
        {
            Editor.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            Editor.TextWrapping = TextWrapping.NoWrap;
            Editor.AcceptsReturn = true;
            InputMethod.SetIsInputMethodEnabled(Editor, true);
        }

        // Array value check
        if ((_valCount * _valSize) > _vals.Length)
            _vals = _vals.Concat(new byte[(_valCount * _valSize) - _vals.Length]).ToArray();

        // Bytes beyond count times size are dropped, so 6 bytes with count 2 and size 2 keep the
        // first 4.
        if ((_valCount * _valSize) < _vals.Length)
            _vals = _vals.Take(_valCount * _valSize).ToArray();

        try
        {
            string text = "";
            bool invalid = false;
            if (_type == FieldType.TYPE_STRING)
            {
                // Every NUL byte is removed, not only the trailing padding, so a zero in the
                // middle of the buffer vanishes from the text.
                text += Encoding.UTF8.GetString(_vals).Replace("\0", "");
            }
            else
            {
                // The resize above makes the length a whole multiple of the size, so each
                // BitConverter read has its full width; BitConverter reads in the machine's byte
                // order.
                for (int i = 0; i < _vals.Length; i += _valSize)
                {
                    switch (_type)
                    {
                        case FieldType.TYPE_INT:
                            switch (_valSize)
                            {
                                case 1:
                                    text += ((sbyte)_vals[i]).ToString();
                                    break;

                                case 2:
                                    text += BitConverter.ToInt16(_vals, i);
                                    break;

                                case 4:
                                    text += BitConverter.ToInt32(_vals, i);
                                    break;

                                case 8:
                                    text += BitConverter.ToInt64(_vals, i);
                                    break;

                                default:
                                    invalid = true;
                                    break;
                            }
                            break;

                        case FieldType.TYPE_UINT:
                            switch (_valSize)
                            {
                                case 1:
                                    text += _vals[i].ToString();
                                    break;

                                case 2:
                                    text += BitConverter.ToUInt16(_vals, i);
                                    break;

                                case 4:
                                    text += BitConverter.ToUInt32(_vals, i);
                                    break;

                                case 8:
                                    text += BitConverter.ToUInt64(_vals, i);
                                    break;

                                default:
                                    invalid = true;
                                    break;
                            }
                            break;

                        case FieldType.TYPE_FLOAT:
                            switch (_valSize)
                            {
                                // Decimals show and parse with a dot, the only separator the
                                // input filter lets through, whatever the culture.
                                case 4:
                                    text += BitConverter.ToSingle(_vals, i).ToString(CultureInfo.InvariantCulture);
                                    break;
                                case 8:
                                    text += BitConverter.ToDouble(_vals, i).ToString(CultureInfo.InvariantCulture);
                                    break;
                                default:
                                    invalid = true;
                                    break;
                            }
                            break;

                        // Hex reads each value as an unsigned number, so on a little-endian
                        // machine the bytes 34 12 of size 2 show as 1234, most significant digit
                        // first.
                        case FieldType.TYPE_HEX:
                            switch (_valSize)
                            {
                                case 1:
                                    text += string.Format("{0:X2}", _vals[i]);
                                    break;

                                case 2:
                                    text += string.Format("{0:X4}", BitConverter.ToUInt16(_vals, i));
                                    break;

                                case 4:
                                    text += string.Format("{0:X8}", BitConverter.ToUInt32(_vals, i));
                                    break;

                                case 8:
                                    text += string.Format("{0:X16}", BitConverter.ToUInt64(_vals, i));
                                    break;

                                default:
                                    invalid = true;
                                    break;
                            }
                            break;
                    }

                    // A single space goes between values, with none after the last.
                    if (i + _valSize < _vals.Length)
                        text += " ";
                }
            }

            // One unsupported size replaces the whole text with Invalid.
            if (invalid)
                text = "Invalid";

            Editor.Text = text;
        }
        catch (Exception)
        {
            // Any exception while formatting shows Error instead of leaving stale text in the box.
            Editor.Text = "Error";
        }
    }

    /// <summary>
    /// Builds a negated character class of the characters the format allows plus whitespace, such
    /// as [^0-9\s] for unsigned, and cancels the input if the typed text holds any other character.
    /// Minus signs and dots pass wherever they are typed, so a misplaced one only fails at parse
    /// time.
    /// </summary>
    private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (_type == FieldType.TYPE_STRING)
            return;

        string text = "[^";
        switch (_type)
        {
            case FieldType.TYPE_UINT:
                text += "0-9";
                break;
            case FieldType.TYPE_INT:
                text += "0-9\\-";
                break;
            case FieldType.TYPE_FLOAT:
                text += "0-9\\-\\.";
                break;
            case FieldType.TYPE_HEX:
                text += "0-9a-fA-F";
                break;
        }
        text += "\\s]";

        var regex = new Regex(text);
        if (regex.IsMatch(e.Text))
            e.Handled = true;
    }

    /// <summary>
    /// Uses the same character class as typed input but acts only on Paste, rewriting the clipboard
    /// before the box reads it, so the filtered text stays on the clipboard afterwards.
    /// </summary>
    private void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (_type == FieldType.TYPE_STRING)
            return;

        string text = "[^";
        switch (_type)
        {
            case FieldType.TYPE_UINT:
                text += "0-9";
                break;
            case FieldType.TYPE_INT:
                text += "0-9\\-";
                break;
            case FieldType.TYPE_FLOAT:
                text += "0-9\\-\\.";
                break;
            case FieldType.TYPE_HEX:
                text += "0-9a-fA-F";
                break;
        }
        text += "\\s]";

        if (e.Command != ApplicationCommands.Paste)
            return;

        var regex = new Regex(text);
        var paste = Clipboard.GetText();
        var clipboardText = paste;

        // With no text on the clipboard (an image, say) there is nothing to filter, and the
        // clipboard is left as it is.
        if (paste == "")
            return;

        // With several values, runs of unwanted characters and whitespace collapse to single
        // spaces, so 1,2;;3 becomes 1 2 3 for unsigned. A single value just loses them, so 1,234
        // becomes 1234, though whitespace survives because the class allows it.
        if (_valCount > 1)
        {
            // Invalid characters become value separators
            paste = regex.Replace(paste, " ").Trim();
            paste = new Regex("(\\s|\\t)+").Replace(paste, " ");
        }
        else
        {
            paste = regex.Replace(paste, "");
        }

        try
        {
            Clipboard.SetDataObject(paste);
        }
        catch
        {
            // The clipboard could not be rewritten, so its unfiltered text is refused if it holds
            // a character that the field does not take.
            if (regex.IsMatch(clipboardText))
                e.Handled = true;
        }
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (_type == FieldType.TYPE_STRING)
            return;

        // Return ends the edit by clearing focus in both the focus scope and the keyboard; the key
        // itself is not marked handled.
        if (e.Key == Key.Return)
        {
            var b2 = (TextBox)sender;
            var focus = FocusManager.GetFocusScope(b2);
            FocusManager.SetFocusedElement(focus, null);
            Keyboard.ClearFocus();
        }

        // Spaces only separate multiple values
        if (e.Key == Key.Space && _valCount <= 1)
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Parses the box text into a fresh array and assigns it through Data, so UpdateView resizes it
    /// to count times size and redraws the text in normalized form.
    /// </summary>
    private void OnLostFocus(object sender, RoutedEventArgs e)
    {
        if (_type == FieldType.TYPE_STRING)
        {
            var str = Encoding.UTF8.GetBytes(Text);

            // Keep room for the terminating zero, and cut before a UTF-8 continuation byte so no
            // character is split
            if (str.Length >= _vals.Length)
            {
                var cut = _vals.Length - 1;
                // For a 4-byte buffer and the text abé (61 62 C3 A9), cut starts at 3, steps back
                // past the continuation byte A9, stops at C3 and keeps ab. UpdateView then pads
                // the zeros back.
                while (cut > 0 && (str[cut] & 0xC0) == 0x80)
                    cut--;
                str = str.Take(cut).ToArray();
            }

            Data = str;
            return;
        }

        if (_type == FieldType.TYPE_HEX)
        {
            // All whitespace is ignored, so hex digits are grouped purely by position into values
            // of 2 * size digits.
            var hex = Regex.Replace(Text, "\\s", "");
            // Pads with zeros on the right up to a whole group; for size 2, ABC becomes ABC0. When
            // the length already fits, a full extra group of zeros is added, and the Data setter
            // trims it off if it goes past count times size.
            var pos = 2 * _valSize - hex.Length % (2 * _valSize);
            while (pos-- > 0)
            {
                hex += "0";
            }

            var bytes = new List<byte>();
            for (var i = 0; i < hex.Length; i += 2 * _valSize)
            {
                var tmp = hex.Substring(i, 2 * _valSize);

                var j = 0;
                while (j < tmp.Length)
                {
                    // Takes digit pairs from the end of the group, so bytes are stored least
                    // significant first: 1234 gives 34 12, and ABC0 gives C0 AB.
                    var ned = tmp.Substring(tmp.Length - 1 - j - 1, 2);
                    try
                    {
                        bytes.Add(Convert.ToByte(ned, 16));
                    }
                    catch
                    {
                        // A pair that fails to parse stores a zero byte.
                        bytes.Add(0);
                    }

                    j += 2;
                }
            }

            Data = bytes.ToArray();
            return;
        }

        // Empty text yields one empty string, which fails to parse and becomes zeros.
        var values = new Regex("(\\s|\\t)+").Replace(Text, " ").Trim().Split(' ');
        var output = new byte[_vals.Length];
        var buffer = new byte[_valSize];

        for (var j = 0; j < _valCount; j++)
        {
            // Values missing from the text are filled with zeros, and any beyond the count are
            // ignored.
            if (j < values.Length)
            {
                try
                {
                    switch (_type)
                    {
                        case FieldType.TYPE_INT:
                            switch (_valSize)
                            {
                                case 1:
                                    // The signed value is reinterpreted as a byte, so -1 is stored
                                    // as FF.
                                    buffer = new byte[] { (byte)Convert.ToSByte(values[j]) };
                                    break;

                                case 2:
                                    buffer = BitConverter.GetBytes(Convert.ToInt16(values[j]));
                                    break;

                                case 4:
                                    buffer = BitConverter.GetBytes(Convert.ToInt32(values[j]));
                                    break;

                                case 8:
                                    buffer = BitConverter.GetBytes(Convert.ToInt64(values[j]));
                                    break;
                            }
                            break;

                        case FieldType.TYPE_UINT:
                            switch (_valSize)
                            {
                                case 1:
                                    buffer = new byte[] { Convert.ToByte(values[j]) };
                                    break;

                                case 2:
                                    buffer = BitConverter.GetBytes(Convert.ToUInt16(values[j]));
                                    break;

                                case 4:
                                    buffer = BitConverter.GetBytes(Convert.ToUInt32(values[j]));
                                    break;

                                case 8:
                                    buffer = BitConverter.GetBytes(Convert.ToUInt64(values[j]));
                                    break;
                            }
                            break;

                        case FieldType.TYPE_FLOAT:
                            switch (_valSize)
                            {
                                case 4:
                                    buffer = BitConverter.GetBytes(Convert.ToSingle(values[j], CultureInfo.InvariantCulture));
                                    break;

                                case 8:
                                    buffer = BitConverter.GetBytes(Convert.ToDouble(values[j], CultureInfo.InvariantCulture));
                                    break;
                            }
                            break;
                    }
                }
                catch
                {
                    // Out-of-range or malformed numbers, such as 300 for unsigned size 1, become
                    // zeros instead of failing the whole parse.
                    buffer = new byte[_valSize];
                }
            }
            else
            {
                buffer = new byte[_valSize];
            }

            // Each value is copied to offset j times size in the output.
            Buffer.BlockCopy(buffer, 0, output, j * _valSize, _valSize);
        }

        Data = output;
    }
}
