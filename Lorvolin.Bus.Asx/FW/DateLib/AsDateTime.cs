/*
 * Holds a UTC instant with a zone offset in minutes and a daylight-saving flag. Local time is
 * rebuilt as GMT plus the offset, plus 60 minutes when the flag is set. The second constructor
 * fills all three values from this machine's time zone for a given local time.
 */
using System;

namespace Lorvolin.Bus.Asx.FW.DateLib
{
    /// <summary>
    /// GMT、タイムゾーン (UTC からの東向きの分)、サマータイムの組で日時を表します。
    /// </summary>
    public class AsDateTime
    {
        /// <summary>GMT・タイムゾーン・サマータイムから作成します。</summary>
        public AsDateTime(DateTime gmt, int timeZone, bool summertime)
        {
            Gmt = gmt;
            TimeZone = timeZone;
            Summertime = summertime;
        }

        /// <summary>この PC のタイムゾーンでのローカル時刻から作成します。</summary>
        public AsDateTime(DateTime localTime)
        {
            // BaseUtcOffset excludes daylight saving, so a UTC-5 zone gives -300 even in summer.
            // The extra hour is carried by Summertime instead.
            TimeZone = (int)TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes;
            Summertime = TimeZoneInfo.Local.IsDaylightSavingTime(localTime);
            // The kind is reset to Unspecified so that a Utc-kind input is treated as local wall
            // time rather than rejected by ConvertTimeToUtc.
            Gmt = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified), TimeZoneInfo.Local);
        }

        /// <summary>GMT</summary>
        public DateTime Gmt { get; private set; }

        /// <summary>タイムゾーン (分)</summary>
        public int TimeZone { get; private set; }

        /// <summary>サマータイム</summary>
        public bool Summertime { get; private set; }

        /// <summary>ローカル時刻 (GMT + タイムゾーン + サマータイムなら 60 分)</summary>
        public DateTime LocalTime
        {
            // For example, 12:00 GMT with an offset of 60 and Summertime true gives 14:00.
            get { return Gmt.AddMinutes(TimeZone + (Summertime ? 60 : 0)); }
        }
    }
}
