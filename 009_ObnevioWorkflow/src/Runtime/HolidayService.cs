/*
 * Computes a due date by adding a duration to a start time while skipping configured weekend days
 * and holidays. CalculateDateTimeForDuration loads both through GetHolidayInformation and moves a
 * non-working start to the next business day. It then adds whole days as business days through
 * XDateTime, adds hours, minutes and seconds as clock time, and moves a non-working result on
 * again. GetHolidayInformation parses each stored holiday from XML, converts it with
 * HolidayFromWFSOHoliday and logs failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;
using System.Xml;

using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;

[assembly: CLSCompliant(true)]
namespace Obnevio.Workflow.Runtime
{
	internal sealed class HolidayService : WorkflowRuntimeService, IHolidayService
	{
		public HolidayService()
		{
		}

		#region IHolidayService Members

		public DateTime CalculateDateTimeForDuration(TimeSpan duration, DateTime now)
		{
			// GetHolidayInformation fills both lists; if loading fails they stay partly or fully
			// empty and the calculation goes on with whatever is there.
			List<DayOfWeek> weekends = new List<DayOfWeek>();
			List<Holiday> holidays = new List<Holiday>();

			// Get Holiday information from the database
			GetHolidayInformation(weekends, holidays);

			// Create XDateTime to calculate 
			XDateTime newDate = new XDateTime(now, weekends, holidays);

			DateTime result;

			// Set xDateTime date
			if (newDate.IsWorkDay)
			{
				// start must be the next work day on or after the given time
				result = now;
			}
			else
			{
				// A non-working start is moved to the next business day before any of the duration
				// is added.
				result = newDate.NextBusinessDay();
			}

			// newDate is placed at the chosen start so AddBusinessDays counts from there.
			newDate.Date = result;

			// Only positive whole days go through the business-day count; zero or negative Days
			// are not added at all. Example: for 1.02:30:00, one business day is counted here and
			// 2 h 30 min are added below.
			if (duration.Days > 0)
			{
				// Account for weekends and holidays when calculating                 
				newDate.AddBusinessDays(duration.Days);
			}

			result = newDate.Date;

			// Add Hours and seconds
			result = result.AddHours(duration.Hours);
			result = result.AddMinutes(duration.Minutes);
			// Milliseconds of the duration are never added, and this clock time can cross into a
			// weekend or holiday, which the check below handles.
			result = result.AddSeconds(duration.Seconds);

			newDate.Date = result;

			// Check for weekend or holiday
			if (!newDate.IsWorkDay)
			{
				// The final moment moves only if it falls on a non-working day; XDateTime decides
				// which business day it moves to.
				result = newDate.NextBusinessDay();
			}

			return result;
		}

        /// <summary>
        /// Fills the caller's lists instead of returning new ones; any error in the query or in
        /// reading the weekend option is logged and swallowed, leaving whatever was added so far.
        /// </summary>
        public static void GetHolidayInformation(List<DayOfWeek> weekends, List<Holiday> holidays)
		{
			OptionsSystem optionsSystem = ServerApplication.GetOptions();

			try
			{
				// Query Database for holidays.
				IEnumerable<ExternalObjectData> externalObjectsEnumerable = optionsSystem.GetAllExternalObjects(WorkflowExternalObjectType.Holiday, true);

				foreach (ExternalObjectData holidayObject in externalObjectsEnumerable)
				{
					try
					{
						// load in holiday object value as HolidayInformation
						HolidayInformation holiday = new HolidayInformation();

						XmlReaderSettings xrs = new XmlReaderSettings();
						xrs.IgnoreComments = true;
						xrs.IgnoreWhitespace = true;

						using (StringReader sr = new StringReader(holidayObject.Value))
						{
							using (XmlReader xr = XmlReader.Create(sr, xrs))
							{
								// An entry with no Holiday element, or an empty one, is skipped
								// through continue, which still disposes both readers.
								if (xr.ReadToFollowing("Holiday") && !xr.IsEmptyElement)
								{
									xr.ReadStartElement("Holiday");

									holiday.ReadXml(xr, null, null);
								}
								else
								{
									continue;
								}
							}
						}

						// For display purposes
						holiday.Name = holidayObject.Name;

						// Create Holiday object
						Holiday result = HolidayFromWFSOHoliday(holiday);

						// Add to List of Holidays
						holidays.Add(result);
					}
					catch (Exception e)
					{
						// A bad entry is logged with its name attached and the loop goes on, so
						// one malformed holiday does not drop the others.
						e.Data["Holiday"] = holidayObject.Name;
						WfLog.HandleException(e);
					}
				}

				// The option is a bit mask indexed by DayOfWeek, running from Sunday = 0 to
				// Saturday = 6; if the value is not an int the cast throws into the outer catch,
				// and no weekend days are set.
				int weekendBits = (int)optionsSystem.GetServerOption(WorkflowServerOptionType.DefaultWeekendDays);

				foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
				{
					// 2 to the power of the day number, the same as 1 << day. Example: bits 65 = 1
					// + 64 mark Sunday and Saturday.
					int mask = (int)Math.Pow(2, (int)day);

					if ((weekendBits & mask) == mask)
					{
						weekends.Add(day);
					}
				}
			}
			catch (Exception e)
			{
				WfLog.HandleException(e);
			}
		}

		private static Holiday HolidayFromWFSOHoliday(HolidayInformation info)
		{
			Holiday result;

			WeekendAction weAct;
			// Any weekend action not listed falls back to Ignore.
			switch (info.Weekend)
			{
				case HolidayInformation.WeekendAction.Ignore:
					weAct = WeekendAction.Ignore;
					break;
				case HolidayInformation.WeekendAction.NextBusinessDay:
					weAct = WeekendAction.NextBusinessDay;
					break;
				case HolidayInformation.WeekendAction.PreviousBusinessDay:
					weAct = WeekendAction.PreviousBusinessDay;
					break;
				default:
					weAct = WeekendAction.Ignore;
					break;
			}

			StartType stType;
			// Any start type not listed becomes Zero.
			switch (info.Start)
			{
				case HolidayInformation.StartType.Absolute:
					stType = StartType.Absolute;
					break;
				case HolidayInformation.StartType.First:
					stType = StartType.First;
					break;
				case HolidayInformation.StartType.Last:
					stType = StartType.Last;
					break;
				case HolidayInformation.StartType.One:
					stType = StartType.One;
					break;
				default:
					stType = StartType.Zero;
					break;
			}

			// Month and Occurrence are passed one higher than stored, so a stored 0 becomes 1; the
			// other fields pass through as read.
			result = new Holiday(
				info.Name,
				info.Official,
				info.Duration,
				info.Ignore,
				weAct,
				stType,
				info.DayOfMonth,
                info.Month + 1,
                info.DayOfWeek,
				info.Occurrence + 1,
				info.TiedToWhich,
				info.TieDirection,
				info.TiedDayOfWeek,
				info.Date);
			result.IsCustomFormula = info.IsCustomFormula;
			// The custom formula is stored in lower case using the invariant culture.
			result.CustomFormula = info.CustomFormula.ToLowerInvariant();
			return result;
        }

        #endregion
    }
}
