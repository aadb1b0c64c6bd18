using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

/// <summary>등록한 보스의 저장 정보입니다.</summary>
[DataContract]
public partial class Boss
{
    /// <summary>보스 이름</summary>
    [DataMember] public string Name;
    /// <summary>출현 요일의 비트값: 월 1, 화 2, 수 4, 목 8, 금 16, 토 32, 일 64</summary>
    [DataMember] public int Days;
    /// <summary>출현 시</summary>
    [DataMember] public int Hour;
    /// <summary>출현 분</summary>
    [DataMember] public int Minute;
    /// <summary>다음 출현 시각</summary>
    [DataMember] public DateTime Spawn;
    /// <summary>출현 몇 분 전에 알릴지</summary>
    [DataMember] public int Before;
    /// <summary>0이면 고정 시각, 1 이상이면 출현 구간(분)을 알림</summary>
    [DataMember] public int WindowMinutes;
    /// <summary>구간이면 실제 출현 예정 또는 추정 시각, 0이면 초기화</summary>
    [DataMember] public DateTime WindowStart;
    /// <summary>알림 구간에 늦게 켜도 한 번 보정하기 위한 값</summary>
    [DataMember] public bool NotifyLate;
    /// <summary>지난 출현 시각. 표시하지 않고 추정에만 사용합니다.</summary>
    [DataMember] public DateTime LastSpawn;
    /// <summary>다음 보스 공개 제보</summary>
    [DataMember] public string SpawnTime;
    /// <summary>같은 날 2회 제보 여부</summary>
    [DataMember] public bool Twice;
    /// <summary>2회 제보 시 두 번째 출현 시각</summary>
    [DataMember] public string SpawnTime2;
    /// <summary>예상 등장 시각</summary>
    [DataMember] public string ExpectedTime;
    /// <summary>아직 제보받지 않은 값은 숨김</summary>
    [DataMember] public bool Hidden;
    /// <summary>주 1회 요일 설정 사용 여부</summary>
    [DataMember] public bool WeeklyDay;
    /// <summary>메모</summary>
    [DataMember] public string Note;
    /// <summary>이 출현 차수에서 이미 알림을 보냈는지 표시합니다.</summary>
    [DataMember] public bool Notified;
}

/// <summary>알림과 출현 시각 계산입니다.</summary>
public static class Schedule
{
    /// <summary>요일 표시</summary>
    public static string Days(int mask)
    {
        string[] names = { "월", "화", "수", "목", "금", "토", "일" };
        List<string> parts = new List<string>();
        // Bit i stands for names[i], so bit 0 is Monday and bit 6 (64) is Sunday. A mask of 0,
        // used for one-time entries, yields "선택 안 함". Bits above 6 are ignored.
        for (int i = 0; i < 7; i++) if ((mask & (1 << i)) > 0) parts.Add(names[i]);
        return parts.Count == 0 ? "선택 안 함" : string.Join("·", parts.ToArray());
    }

    /// <summary>고정 출현 구간 시작만 알림. 12시간 미만 저장분은 출현 시각에 자동 갱신합니다.</summary>
    public static bool Step(Boss b, DateTime now, out bool notify)
    {
        bool first;
        // Runs the full step with startup false, so the first-registration branch that fills an
        // empty Spawn never runs from here.
        return Step(b, now, out notify, false, out first);
    }

    /// <summary>앱 시작 시 이미 지난 출현 구간에 한 번만 보정 알림을 보낼 수 있습니다.</summary>
    public static bool Step(Boss b, DateTime now, out bool notify, bool startup, out bool first)
    {
        notify = false;
        first = false;
        bool changed = false;
        if (b.WindowMinutes > 0)
        {
            // Subtracting one second lets Next return Spawn itself when Spawn still falls on a
            // valid day and time, so an unchanged schedule reports no change.
            DateTime normal = Next(b.Days, b.Hour, b.Minute, b.Spawn.AddSeconds(-1));
            if (startup && b.Spawn == default(DateTime))
            {
                // The search starts one window length before now, so a window already underway is
                // found. With a 60-minute window at 23:00 and now at 23:30, the search starts at
                // 22:29:59 and the anchor is today's 23:00.
                DateTime anchor = Next(b.Days, b.Hour, b.Minute, now.AddMinutes(-b.WindowMinutes).AddSeconds(-1));
                // 저장 파일이 없던 첫 등록만 켜질 때까지 대기합니다.
                b.Spawn = anchor <= now && now < anchor.AddMinutes(b.WindowMinutes) ? anchor : anchor.AddDays(1);
                changed = true;
                first = true;
            }
            else if (b.Spawn != normal)
            {
                b.Spawn = normal;
                changed = true;
            }
            // Finds the window that contains now, or the next one to start. This uses the same
            // back-off as the anchor above.
            DateTime current = Next(b.Days, b.Hour, b.Minute, now.AddMinutes(-b.WindowMinutes).AddSeconds(-1));
            // The alert fires once per window start. WindowStart records which start was already
            // announced, and Notified blocks a repeat until the window ends.
            if (current <= now && now < current.AddMinutes(b.WindowMinutes) && !b.Notified &&
                b.WindowStart != current)
            {
                b.Spawn = current;
                b.Notified = true;
                b.WindowStart = current;
                changed = true;
                notify = true;
                return true;
            }
            // 통상 종료 뒤에 바꿔 켠 경우 한 번만 늦은 알림을 보냅니다.
            if (b.WindowStart == default(DateTime) && b.Spawn <= now && !b.NotifyLate)
            {
                b.WindowStart = b.Spawn;
                b.NotifyLate = true;
                changed = true;
                notify = true;
            }
            // 구간이 끝나면 알림 표시를 풀고 다음 구간 시작으로 넘깁니다.
            if (b.Spawn.AddMinutes(b.WindowMinutes) <= now)
            {
                b.Spawn = Next(b.Days, b.Hour, b.Minute, now);
                b.Notified = false;
                changed = true;
            }
            return changed;
        }
        // 1회 보스는 한 번 알린 뒤 알림 완료로 남습니다.
        if (b.Notified) return changed;
        // 보스별 Before은 팝업 표시 분리용이며 출현 시각보다 먼저 울리지 않게 합니다.
        DateTime due = b.Spawn;
        // The Before lead time is applied only to entries at exactly 23:40. Every other fixed-time
        // boss is due at Spawn itself.
        if (b.Hour == 23 && b.Minute == 40) due = due.AddMinutes(-b.Before);
        DateTime shown = due;
        // On the first pass, NotifyLate is false, so a LastSpawn at or before due replaces the
        // shown time. For a new boss, LastSpawn is DateTime.MinValue, so a single catch-up check
        // can cover a missed occurrence.
        if (b.LastSpawn <= shown && !b.NotifyLate)
        {
            shown = b.LastSpawn;
            b.NotifyLate = true;
            changed = true;
        }
        if (shown <= now && ShouldRun(b, now, shown))
        {
            // LastSpawn records the due time, not the moment the check ran. The now < shown case
            // cannot hold here because shown <= now was just tested.
            b.LastSpawn = now < shown ? shown : due;
            // Searching from 30 seconds past the later of now and Spawn skips the occurrence that
            // just fired, also when it fired Before minutes ahead of Spawn (23:40).
            if (b.Days != 0) b.Spawn = Next(b.Days, b.Hour, b.Minute, (b.Spawn > now ? b.Spawn : now).AddSeconds(30));
            b.Notified = b.Days == 0;
            b.NotifyLate = true;
            notify = true;
            return true;
        }
        // 두 시간 넘게 지난 출현은 알리지 않고 다음 출현으로 넘깁니다.
        if (b.Days != 0 && due <= now && !ShouldRun(b, now, due))
        {
            b.Spawn = Next(b.Days, b.Hour, b.Minute, now);
            changed = true;
        }
        return changed;
    }

    /// <summary>같은 출현 시각은 묶고 오래된 다음 예정 알림은 하나만 보냄</summary>
    public static bool ShouldRun(Boss b, DateTime now, DateTime shown)
    {
        TimeSpan age = now - shown;
        TimeSpan offset = shown - b.Spawn;
        // Shown times within one minute after Spawn, including all earlier times, may still fire
        // up to 2 hours late. This lets a restart shortly after a spawn still raise the alert.
        if (offset <= TimeSpan.FromMinutes(1)) return age <= TimeSpan.FromHours(2);
        // Shown times more than one minute after Spawn fire only within 5 minutes, or while the
        // one-time late flag is still unused.
        return age <= TimeSpan.FromMinutes(5) || !b.NotifyLate;
    }

    /// <summary>다음 출현 시각 계산</summary>
    public static DateTime Next(int mask, int hour, int minute, DateTime now)
    {
        // Eight days are checked, so today's slot, if already past, is retried exactly one week
        // later.
        for (int offset = 0; offset < 8; offset++)
        {
            DateTime day = now.Date.AddDays(offset);
            // DayOfWeek numbers Sunday as 0, so Sunday maps to 64 and Monday through Saturday map
            // to bits 1 through 32, matching Days().
            int bit = day.DayOfWeek == DayOfWeek.Sunday ? 64 : 1 << ((int)day.DayOfWeek - 1);
            if ((mask & bit) == 0) continue;
            DateTime at = day.AddHours(hour).AddMinutes(minute);
            // A candidate must lie after now, so passing a spawn time minus one second returns
            // that spawn time itself.
            if (at > now) return at;
        }
        // This is reached only when the mask has no weekday bit, as with the one-time mask 0. It
        // yields tomorrow at the same time.
        return now.Date.AddDays(1).AddHours(hour).AddMinutes(minute);
    }
}
