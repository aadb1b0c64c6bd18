/*
 * Imitates the app's one-second timer by calling Schedule.Step on one Boss in 10-second steps over
 * a virtual clock, and records each instant when notify comes back true. Make fills Spawn with
 * Schedule.Next, as loading and registering do. Run mutates that same Boss, so tests can check
 * both the alert times and the Spawn left behind.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>1초 타이머가 부르는 그대로 Schedule.Step을 가상 시간 위에서 돌립니다.</summary>
public class ScheduleTests
{
    /// <summary>
    /// Midnight on a Monday, so every time below is a plain offset from it.
    /// </summary>
    static readonly DateTime Monday = new DateTime(2026, 12, 14);

    /// <summary>LoadData와 Register처럼 다음 출현을 채운 보스</summary>
    static Boss Make(int days, int hour, int minute, int before, int window, DateTime now)
    {
        return new Boss { Name = "보스", Days = days, Hour = hour, Minute = minute, Before = before, WindowMinutes = window, Spawn = Schedule.Next(days, hour, minute, now) };
    }

    /// <summary>10초마다 Step을 불러 late가 나온 시각을 모읍니다.</summary>
    static List<DateTime> Run(Boss b, DateTime from, TimeSpan span)
    {
        List<DateTime> fired = new List<DateTime>();
        // The end is exclusive. Expected times are whole minutes from the start, so they fall
        // exactly on a 10-second step.
        for (DateTime now = from; now < from + span; now = now.AddSeconds(10))
        {
            bool notify;
            Schedule.Step(b, now, out notify);
            if (notify) fired.Add(now);
        }
        return fired;
    }

    /// <summary>
    /// Days(Monday 21:00, 3) gives Monday, Tuesday and Wednesday at 21:00.
    /// </summary>
    static DateTime[] Days(DateTime first, int count) { DateTime[] all = new DateTime[count]; for (int i = 0; i < count; i++) all[i] = first.AddDays(i); return all; }

    [Fact]
    public void DailyBossAlertsOncePerDayAtSpawn()
    {
        Boss b = Make(127, 21, 0, 5, 0, Monday.AddHours(20));
        Assert.Equal(Days(Monday.AddHours(21), 3), Run(b, Monday.AddHours(20), TimeSpan.FromDays(3)));
        // The run stops before Thursday 20:00, so Spawn is left on Thursday 21:00, the first
        // occurrence not yet reached.
        Assert.Equal(Monday.AddDays(3).AddHours(21), b.Spawn);
    }

    [Fact]
    public void WindowBossAlertsOnceAtEachWindowStart()
    {
        Boss b = Make(127, 23, 0, 0, 60, Monday.AddHours(20));
        Assert.Equal(Days(Monday.AddHours(23), 3), Run(b, Monday.AddHours(20), TimeSpan.FromDays(3)));
        Assert.Equal(Monday.AddDays(3).AddHours(23), b.Spawn);
    }

    [Fact]
    public void WindowBossStartedInsideItsWindowAlertsOnceThenNextDay()
    {
        // 23:20 is inside the 60-minute window that opened at 23:00, so the very first Step is
        // expected to notify.
        DateTime start = Monday.AddHours(23).AddMinutes(20);
        Boss b = Make(127, 23, 0, 0, 60, start);
        Assert.Equal(new[] { start, Monday.AddDays(1).AddHours(23) }, Run(b, start, TimeSpan.FromHours(25)));
    }

    [Fact]
    public void WindowPassedWhileClosedGivesAtMostOneLateNotice()
    {
        Boss b = Make(127, 23, 0, 0, 60, Monday.AddDays(-3).AddHours(20));
        List<DateTime> fired = Run(b, Monday.AddHours(10), TimeSpan.FromDays(2));
        // A late notice may or may not come first. The last two alerts must be the on-time window
        // starts.
        Assert.True(fired.Count <= 3 && fired.Count >= 2);
        Assert.Equal(Days(Monday.AddHours(23), 2), fired.GetRange(fired.Count - 2, 2));
        Assert.True(b.Spawn > Monday.AddDays(2).AddHours(10));
    }

    [Fact]
    public void LeadTimeAt2340AlertsOncePerDayAtTheSameLead()
    {
        Boss b = Make(127, 23, 40, 5, 0, Monday.AddHours(20));
        Assert.Equal(Days(Monday.AddHours(23).AddMinutes(35), 3), Run(b, Monday.AddHours(20), TimeSpan.FromDays(3)));
    }

    [Fact]
    public void RestartAlertsLateWithinTwoHoursAndSkipsOlderSpawns()
    {
        DateTime start = Monday.AddHours(22);
        Boss recent = Make(127, 21, 0, 0, 0, Monday);
        Boss stale = Make(127, 21, 0, 0, 0, Monday.AddDays(-3));
        // The recent boss is an hour past its 21:00 spawn, and the notice is expected on the
        // second call, 10 seconds after start.
        Assert.Equal(new[] { start.AddSeconds(10) }, Run(recent, start, TimeSpan.FromHours(1)));
        // The stale boss's spawn is the previous Friday at 21:00, far behind. It gets no late
        // notice, only Tuesday's on-time alert.
        Assert.Equal(new[] { Monday.AddDays(1).AddHours(21) }, Run(stale, start, TimeSpan.FromDays(1)));
    }

    [Fact]
    public void OneTimeBossAlertsOnceThenStaysDone()
    {
        Boss b = Make(0, 10, 0, 0, 0, Monday.AddHours(9));
        // Spawn is set explicitly, so the test does not depend on what Next returns when Days is
        // 0.
        b.Spawn = Monday.AddHours(10);
        Assert.Equal(new[] { Monday.AddHours(10) }, Run(b, Monday.AddHours(9), TimeSpan.FromDays(3)));
        Assert.True(b.Notified);
        Assert.Equal("선택 안 함", Schedule.Days(b.Days));
    }
}
