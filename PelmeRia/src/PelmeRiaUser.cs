/*
 * Data types for users, time intervals, offline commands, holidays, controller events and display
 * text. Most are public-field containers with defaults. The logic sits in FentevoDisplayText,
 * which keeps numbered lines and fits or wraps them onto a FentevoDisplayGrid through
 * FentevoDisplayLine. It then encodes the result to bytes chosen by the protocol and device
 * descriptor.
 */
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;


namespace PelmeRia
{
	public class PelmeRiaUser
	{
		public int Id;
		public int ReferenceId;
		public ushort BindId;
		public string CardID;
		public string Name;
		public string PIN = null;
		public DateTime ValidFrom;
		public DateTime ValidTill;
		public bool Master = false;
		public bool Keypad = false;
		public bool Mobile = false;
		public bool LostCard = false;
		public UserIDType IDType;
		public bool IsAlternativeActionActive = false;
		/// <summary>
		/// The constructor creates Intervals. ValidationInterval has no initialiser and stays null
		/// until something assigns it.
		/// </summary>
		public List<PelmeRiaUserTimeInterval> Intervals;
		public int LinkCode = 0;
		public byte AntiPassBackStatus = 0xFF;
		public bool KeyManagerKeyTag = false;
		public FentevoData Options = new FentevoData();
		public int TemplateId1 = 0;
		public int TemplateId2 = 0;
		public int TemplateId3 = 0;
		public int TemplateId4 = 0;
		public ushort TemplateNr1 = 0;
		public ushort TemplateNr2 = 0;
		public ushort TemplateNr3 = 0;
		public ushort TemplateNr4 = 0;
		public string Template = "";
		public FingerNames Finger;
		public bool RequiresValidation;
		public List<PelmeRiaTimeInterval> ValidationInterval;
		public int ValidityGroupStructure;

		public PelmeRiaUser()
		{
			Intervals = new List<PelmeRiaUserTimeInterval>();
		}

		public override string ToString()
		{
			string sDumpIntervals = string.Empty;
			string sValidTill = string.Empty;
			string sValidFrom = string.Empty;

			sValidTill = this.ValidTill.ToString("dd.MM.yyyy");
			sValidFrom = this.ValidFrom.ToString("dd.MM.yyyy");

			// Each interval prints as TimeInterval[Function|OutputsOverride] followed by ", ", and
			// the join below adds one more ", ". Only TemplateNr1 of the four template numbers
			// appears in the text.
			foreach (PelmeRiaUserTimeInterval interval in Intervals)
			{
				sDumpIntervals += interval.TimeInterval.ToString() +
						 "[" + interval.Function.ToString() + "|" + interval.OutputsOverride.ToString() + "]" + ", ";
			}

			return "" +
				"Id: " + Id + ", " +
				"CardID: " + CardID + ", " +
				"Name: " + Name + ", " +
				"IdType: " + IDType + ", " +
				"Intervals: " + sDumpIntervals + ", " +
				"PIN: " + PIN + ", " +
				"ValidFrom: " + sValidFrom + ", " +
				"ValidTill: " + sValidTill + ", " +
				"Options: [" + Options.ToString() + "], " +
				"TampleteNr: " + TemplateNr1;
		}
	}

	public class PelmeRiaOfflineCommand
	{
		public int Id;
		public uint CommandId;
		public byte Type;
		public bool StatusPending;
		public bool StatusEnqueued;
		public bool StatusError;
		public byte CommunicationAddress;
		public byte ControllerAddress;
		public uint NewSystemId;
		public ushort GroupNumber;
		public byte FunctionNumber;
		public ulong CardNumber;
		public List<Tuple<Int32, Int32, Int32, Int32, Int32>> Intervals = new List<Tuple<Int32, Int32, Int32, Int32, Int32>>();

		public PelmeRiaOfflineCommand(int id, uint commandId, byte type, bool statusPending, bool statusEnqueued, bool statusError, byte communicationAddress, byte controllerAddress, uint newSystemId, ushort groupNumber, byte functionNumber, ulong cardNumber)
		{
			Id = id;
			CommandId = commandId;
			Type = type;
			StatusPending = statusPending;
			StatusEnqueued = statusEnqueued;
			StatusError = statusError;
			CommunicationAddress = communicationAddress;
			ControllerAddress = controllerAddress;
			NewSystemId = newSystemId;
			GroupNumber = groupNumber;
			FunctionNumber = functionNumber;
			CardNumber = cardNumber;
			// Replaces the list made by the field initialiser, so every new command starts with an
			// empty interval list.
			Intervals = new List<Tuple<int, int, int, int, int>>();
		}
	}

	public class PelmeRiaUserTimeInterval
	{
		public int Reader;
		public int TimeInterval;
		public int Function = 0;
		public int Macro = 0;
		public int AlternativeFunction = 0;
		public int AlternativeMacro = 0;
		public int IntervalFunction = 0;
		public int IntervalMacro = 0;
		public int OutputsOverride = 0;
		public bool DoNotSend;

		public PelmeRiaUserTimeInterval()
		{
			Reader = 0;
			TimeInterval = 0;
			Function = 0;
			Macro = 0;
			AlternativeFunction = 0;
			AlternativeMacro = 0;
			IntervalFunction = 0;
			IntervalMacro = 0;
			OutputsOverride = 0;
			DoNotSend = false;
		}

		/// <summary>
		/// Takes interval before reader, the reverse of the field order, so positional calls must
		/// pass the time interval number first.
		/// </summary>
		public PelmeRiaUserTimeInterval(int interval, int reader, int function, int macro, int alternativeFunction, int alternativeMacro, int intervalFunction, int intervalMacro, int outputsOverride, bool doNotSend)
		{
			Reader = reader;
			TimeInterval = interval;
			Function = function;
			Macro = macro;
			AlternativeFunction = alternativeFunction;
			AlternativeMacro = alternativeMacro;
			IntervalFunction = intervalFunction;
			IntervalMacro = intervalMacro;
			OutputsOverride = outputsOverride;
			DoNotSend = doNotSend;
		}
	}

	public class PelmeRiaTimeInterval
	{
		public int Id = 0;
		public int ReferenceId = 0;
		public DateTime From;
		public DateTime To;
		public int Function = 0;
		public int AlternativeFunction = 0;
		public int IntervalFunction = 0;
		public bool Monday = false;
		public bool Tuesday = false;
		public bool Wednesday = false;
		public bool Thursday = false;
		public bool Friday = false;
		public bool Saturday = false;
		public bool Sunday = false;
		public bool Holiday = false;
		public DateTime ValidFrom;
		public DateTime ValidTo;
		public bool DoNotSend = false;
		public int Button = 0;
		public int OutputsOverride = 0;
		public bool isValidationInterval = false;

		/// <summary>
		/// Copies every field except isValidationInterval, which stays false on the clone. All
		/// fields are value types or DateTime, so the clone shares no state with the source.
		/// </summary>
		public PelmeRiaTimeInterval Clone()
		{
			PelmeRiaTimeInterval clone = new PelmeRiaTimeInterval();

			clone.Id = this.Id;
			clone.ReferenceId = this.ReferenceId;
			clone.From = this.From;
			clone.To = this.To;
			clone.Function = this.Function;
			clone.AlternativeFunction = this.AlternativeFunction;
			clone.IntervalFunction = this.IntervalFunction;
			clone.Monday = this.Monday;
			clone.Tuesday = this.Tuesday;
			clone.Wednesday = this.Wednesday;
			clone.Thursday = this.Thursday;
			clone.Friday = this.Friday;
			clone.Saturday = this.Saturday;
			clone.Sunday = this.Sunday;
			clone.Holiday = this.Holiday;
			clone.ValidFrom = this.ValidFrom;
			clone.ValidTo = this.ValidTo;
			clone.DoNotSend = this.DoNotSend;
			clone.Button = this.Button;
			clone.OutputsOverride = this.OutputsOverride;

			return clone;
		}

		public override string ToString()
		{
			return "Id: " + Id + ", " +
				"From: " + From + ", " +
				"To: " + To;
		}
	}

	public class PelmeRiaHoliday
	{
		public DateTime Date;

		public PelmeRiaHoliday(DateTime date)
		{
			Date = date;
		}

		public string ToString()
		{
			return "Holiday = " + Date.ToString("dd.MM.yyyy");
		}
	}

	public class FentevoDisplayGrid
	{
		public readonly int Columns;
		public readonly int Rows;

		public FentevoDisplayGrid(int columns, int rows)
		{
			this.Columns = columns;
			this.Rows = rows;
		}
	}

	public class FentevoDisplayLine
	{
		string TextLeft;
		string TextRight;

		public FentevoDisplayLine(string textLeft, string textRight)
		{
			TextLeft = textLeft;
			TextRight = textRight;
		}

		/// <summary>
		/// Joins left and right with one space and trims trailing spaces; no width limit applies.
		/// </summary>
		public string GetText()
		{
			return (TextLeft + " " + TextRight).TrimEnd();
		}

		/// <summary>
		/// With no right text, the left text is padded or cut to the width. Right text as wide as
		/// the grid or wider keeps only its last columns characters and drops the left text.
		/// Otherwise the left text is cut so the right text ends at the last column. Example: with
		/// 20 columns, left "Name" and right "12:00", the left part takes 20 - 5 - 1 = 14
		/// characters, then a space, then "12:00" in the last five columns. Trailing spaces are
		/// trimmed in every case.
		/// </summary>
		public string GetText(int columns)
		{
			if (TextRight.Length == 0)
			{
				return TextLeft.PadRight(columns).Substring(0, columns).TrimEnd();
			}

			if (TextRight.Length >= columns)
			{
				return TextRight.Substring(TextRight.Length - columns, columns).TrimEnd();
			}
			else
			{
				return (TextLeft.PadRight(columns).Substring(0, columns - TextRight.Length - 1) + " " + TextRight).TrimEnd();
			}
		}
	}

	public class FentevoDisplayText
	{
		public readonly int Duration = 4;
		public readonly int BuzzerPulse = 0;
		public readonly int BuzzerPause = 0;
		public readonly int BuzzerRepeat = 0;

		private readonly FentevoDisplayGrid grid;
		private readonly bool wordWrap;
		private Dictionary<int, FentevoDisplayLine> Lines = new Dictionary<int, FentevoDisplayLine>();

		/// <summary>
		/// Readonly fields can only be set here, so Duration keeps the argument (default 4) for the
		/// object's lifetime.
		/// </summary>
		public FentevoDisplayText(FentevoDisplayGrid grid, bool wordWrap = false, int duration = 4, ControllerSound sound = ControllerSound.None)
		{
			this.grid = grid;
			this.wordWrap = wordWrap;
			this.Duration = duration;

			switch (sound)
			{
				case ControllerSound.Error:
					this.BuzzerPulse = 0;
					this.BuzzerPause = 0;
					this.BuzzerRepeat = 0;
					break;
				case ControllerSound.Ok:
					this.BuzzerPulse = 0;
					this.BuzzerPause = 0;
					this.BuzzerRepeat = 0;
					break;
				case ControllerSound.Click:
					this.BuzzerPulse = 0;
					this.BuzzerPause = 0;
					this.BuzzerRepeat = 0;
					break;
				case ControllerSound.Ring:
					this.BuzzerPulse = 0;
					this.BuzzerPause = 0;
					this.BuzzerRepeat = 0;
					break;
				case ControllerSound.Warning:
					this.BuzzerPulse = 0;
					this.BuzzerPause = 0;
					this.BuzzerRepeat = 0;
					break;
				case ControllerSound.Alarm:
					this.BuzzerPulse = 0;
					this.BuzzerPause = 0;
					this.BuzzerRepeat = 0;
					break;
				case ControllerSound.Beep:
					this.BuzzerPulse = 0;
					this.BuzzerPause = 0;
					this.BuzzerRepeat = 0;
					break;
				case ControllerSound.Ok3x:
					this.BuzzerPulse = 0;
					this.BuzzerPause = 0;
					this.BuzzerRepeat = 0;
					break;
				case ControllerSound.None:
					break;
			}
		}

		/// <summary>
		/// Appends after the highest row key in use, not after the count. After SetLine(5, ...) on
		/// an empty text, the next AddLine goes to row 6 and rows 0 to 4 stay empty.
		/// </summary>
		public void AddLine(string textLeft = "", string textRight = "")
		{
			int key = 0;
			if (Lines.Keys.Count > 0)
			{
				key = Lines.Keys.Max() + 1;
			}

			Lines.Add(key, new FentevoDisplayLine(textLeft, textRight));
		}

		public void SetLine(int row, string textLeft = "", string textRight = "")
		{
			// Replaces any line already at row. Rows outside 0 to grid.Rows - 1 are stored, but
			// GetLines never reads them.
			Lines[row] = new FentevoDisplayLine(textLeft, textRight);
		}

		public bool RemoveLine(int row)
		{
			return Lines.Remove(row);
		}

		public byte[] GetBytes(DeviceDescriptor descriptor, bool unicode, CommunicationProtocol protocol)
		{
			List<string> lines;
			// The two obsolete Spider protocols always get a 20 by 4 layout, whatever grid this
			// text was built with.
			if (protocol == CommunicationProtocol.ComWithObsoleteSpider || protocol == CommunicationProtocol.LongComWithObsoleteSpider)
			{
				lines = GetLines(new FentevoDisplayGrid(20, 4));
			}
			else
			{
				lines = GetLines();
			}
			// Rows are separated by carriage returns and the string ends with a NUL character.
			// v7Legacy descriptors always use the Unicode encoder's GetBytes, so the unicode flag
			// matters only for the others.
			var joinedLines = string.Join("\r", lines) + "\0";

			if (descriptor.v7Legacy)
			{
				return new Fentevo.FentevoLib.Locale.FentevoUnicodeEncoding().GetBytes(joinedLines);
			}
			else
			{
				if (unicode)
				{
					return new Fentevo.FentevoLib.Locale.FentevoUnicodeEncoding().GetFentevoBytes(joinedLines);
				}
				else
				{
					return new Fentevo.FentevoLib.Locale.FentevoYUAsciiEncoding().GetBytesChangeYU(joinedLines);
				}
			}

		}

		public List<string> GetLines()
		{
			return GetLines(this.grid);
		}

		/// <summary>
		/// Returns exactly grid.Rows strings, and a missing row appends one empty string. With word
		/// wrap, one line can produce several strings that spill into the following rows. Example:
		/// 4 rows of 10 columns, with only row 0 set to "hello big world here". Row 0 yields "hello
		/// big" and "world here", rows 1 to 3 add three empty strings, and the final cut keeps
		/// "hello big", "world here", "", "".
		/// </summary>
		private List<string> GetLines(FentevoDisplayGrid grid)
		{
			List<string> result = new List<string>();
			for (int row = 0; row < grid.Rows; row++)
			{
				FentevoDisplayLine line;
				if (!Lines.TryGetValue(row, out line))
				{
					result.Add(String.Empty);
					continue;
				}

				if (!this.wordWrap)
				{
					var text = line.GetText(grid.Columns);
					result.Add(text);
				}
				else
				{
					// Cuts the list back to this row's index, so a defined line overwrites spill
					// from earlier rows and starts in its own row. Each earlier row added at least
					// one string, so the list always has at least row entries here; the same holds
					// for the final GetRange.
					result = result.GetRange(0, row);
					foreach (var text in WrapText(line.GetText(), grid.Columns))
					{
						result.Add(text);
					}
				}
			}

			return result.GetRange(0, grid.Rows);
		}

		/// <summary>
		/// Splits on '\n' first, then packs words greedily. A word joins the current line with a
		/// space while the total stays within lineLength; otherwise the line is emitted and the
		/// word starts a new one. Each input line yields at least one output line, possibly empty.
		/// </summary>
		private static List<string> WrapText(string text, int lineLength)
		{
			List<string> lines = new List<string>();
			var textLines = text.Split('\n');
			foreach (var line in textLines)
			{
				string item = string.Empty;
				foreach (var words in SplitLine(line, lineLength))
				{
					if (item.Length == 0)
					{
						item = words;
					}
					else if (item.Length + words.Length + 1 > lineLength)
					{
						lines.Add(item);
						item = words;
					}
					else
					{
						item += " " + words;
					}
				}
				lines.Add(item);
			}

			return lines;
		}

		private static List<string> SplitLine(string line, int lineLength)
		{
			List<string> result = new List<string>();

			var parts = line.Split(' ');
			foreach (string part in parts)
			{
				var words = SplitWord(part, lineLength);
				result.AddRange(words);
			}

			return result;
		}

		/// <summary>
		/// Cuts a word into pieces of at most lineLength characters, so a word longer than a row is
		/// broken rather than overflowing: "ABCDEFGHIJKL" with 5 gives "ABCDE", "FGHIJ", "KL". The
		/// i == 0 test makes an empty word still yield one empty piece. lineLength must be
		/// positive, or the index never advances.
		/// </summary>
		private static List<string> SplitWord(string word, int lineLength)
		{
			List<string> result = new List<string>();

			for (int i = 0; i == 0 || i < word.Length; i += lineLength)
			{
				int range = Math.Min(word.Length - i, lineLength);
				var item = word.Substring(i, range);
				result.Add(item);
			}

			return result;
		}

		public void Clear()
		{
			Lines.Clear();
		}

		public string ToLog()
		{
			// Uses the text's own grid, not the 20 by 4 layout that GetBytes forces for the
			// obsolete protocols.
			return string.Join(" | ", GetLines());
		}

		public string ToNotes()
		{
			// Same as ToLog but leaves out row 0.
			return string.Join(" | ", GetLines().Skip(1));
		}
	}

	public class FentevoEvent
	{
		public int ControllerId = 0;
		/// <summary>
		/// Defaults to the local time at construction unless a caller assigns it.
		/// </summary>
		public DateTime Time = DateTime.Now;
		public int UTCOffset = 0;
		public int DSTDelta = 0;
		public int Reader = 0;
		public int EventId = 0;
		public uint UserTokenL = 0;
		public uint UserTokenH = 0;
		public string UserToken = "";
		public int Key = 0;
		public int AdminId = 0;
		public int CardIdType = 0;
		public string Description = "";
		public int UserReferenceId = 0;

		public override string ToString()
		{
			string result = "FentevoEvent: " + Time.ToString() + " Card " + UserToken +
							" Ctr " + ControllerId + " Rdr " + Reader + " Btn " + Key + " EvId " + EventId + " UserRefId:" + UserReferenceId;
			return result;
		}
	}

	public class PelmeRiaAutomaticFunction
	{
		public int Reader = 0;
		public int Function;
		/// <summary>
		/// Starts empty, and Function has no initialiser, so a new instance holds reader 0,
		/// function 0 and no intervals.
		/// </summary>
		public List<Tuple<Int32, Int32, Int32, Int32, Int32>> Intervals = new List<Tuple<Int32, Int32, Int32, Int32, Int32>>();
	}
}
