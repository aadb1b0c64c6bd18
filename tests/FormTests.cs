/*
 * Drives the real BossTimer window against its own temporary data file and reads the saved JSON
 * back to check what the form persisted. Each test opens the form with Open, finds controls by
 * type and buttons by their exact text, and ends by clicking the quit button so that save-on-exit
 * code runs. Dispose then deletes the temporary directory. Parallel test runs are turned off for
 * the assembly, so only one form is open at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>프로그램이 만드는 그대로의 창을 임시 데이터 경로에서 조작합니다.</summary>
public class FormTests : IDisposable
{
    /// <summary>
    /// The GUID gives each instance its own directory, and xUnit builds a new instance per test, so
    /// every test starts with no bosses.json.
    /// </summary>
    readonly string file = Path.Combine(Path.GetTempPath(), "bosstimer-" + Guid.NewGuid().ToString("N"), "bosses.json");

    /// <summary>
    /// The recursive delete also removes sibling files such as sound-settings.json. The existence
    /// check covers a test that never wrote anything.
    /// </summary>
    public void Dispose() { if (Directory.Exists(Path.GetDirectoryName(file))) Directory.Delete(Path.GetDirectoryName(file), true); }

    /// <summary>
    /// Showing the form creates its handles and makes its controls visible, which the clicks and
    /// DrawToBitmap below rely on.
    /// </summary>
    BossTimer Open() { BossTimer form = new BossTimer(file); form.Show(); return form; }

    static void Quit(BossTimer form) { Click(form, "완전히 종료"); }

    /// <summary>
    /// Single throws when no button, or more than one button, has this exact text, so a renamed
    /// button makes the test fail.
    /// </summary>
    static void Click(BossTimer form, string text) { form.Controls.OfType<RaisedButton>().Single(b => b.Text == text).PerformClick(); }

    static ListView List(BossTimer form) { return form.Controls.OfType<ListView>().Single(); }

    List<Boss> Saved()
    {
        // Reading the file with the same serializer type proves the data reached disk, not just
        // memory.
        using (FileStream stream = File.OpenRead(file)) return (List<Boss>)new DataContractJsonSerializer(typeof(List<Boss>)).ReadObject(stream);
    }

    [Fact]
    public void SelfTestPasses()
    {
        Assert.Equal(0, TimerPackageEntry.Main(new[] { "--self-test" }));
    }

    [Fact]
    public void FirstStartListsAndSavesThePresets()
    {
        BossTimer form = Open();
        Assert.Equal(93, List(form).Items.Count);
        List<Boss> saved = Saved();
        Assert.Equal(93, saved.Count);
        Assert.Contains(saved, b => b.Name == "시어" && b.WindowMinutes == 60);
        // Every preset's Spawn being in the future shows that next occurrences were computed on
        // first load.
        Assert.All(saved, b => Assert.True(b.Spawn > DateTime.Now));
        Quit(form);
    }

    [Fact]
    public void SoundChoiceIsRestoredOnNextStart()
    {
        BossTimer form = Open();
        form.Controls.OfType<ThemeCheckBox>().Single().Checked = false;
        Click(form, "기본음 사용");
        Quit(form);
        // The sound settings file is expected next to bosses.json once the form has quit.
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(file), "sound-settings.json")));
        form = Open();
        Assert.False(form.Controls.OfType<ThemeCheckBox>().Single().Checked);
        Assert.Contains(form.Controls.OfType<Label>(), l => l.Text == "현재 알림음: " + BuiltInSounds.Name("bell"));
        Quit(form);
    }

    [Fact]
    public void SoundToggleShowsItsState()
    {
        BossTimer form = Open();
        ThemeCheckBox sound = form.Controls.OfType<ThemeCheckBox>().Single();
        Color[] dot = new Color[2];
        for (int i = 0; i < 2; i++)
        {
            sound.Checked = i == 0;
            // The same pixel is sampled in both states. The test only needs the two colors to
            // differ, not any particular color.
            using (Bitmap shot = new Bitmap(sound.Width, sound.Height)) { sound.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size)); dot[i] = shot.GetPixel(10, 14); }
        }
        Assert.NotEqual(dot[0], dot[1]);
        Quit(form);
    }

    [Fact]
    public void WindowsShutdownClosesAndSaves()
    {
        BossTimer form = Open();
        FormClosingEventArgs closing = new FormClosingEventArgs(CloseReason.WindowsShutDown, false);
        // OnFormClosing is protected, so reflection calls it with a WindowsShutDown reason. No
        // real close happens, which is why the form is disposed by hand rather than quit.
        typeof(Form).GetMethod("OnFormClosing", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { closing });
        Assert.False(closing.Cancel);
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(file), "sound-settings.json")));
        form.Dispose();
    }

    [Fact]
    public void DeleteRemovesTheSelectedBoss()
    {
        BossTimer form = Open();
        ListViewItem row = List(form).Items[3];
        // The name is captured before deleting, because the row itself goes away.
        string gone = row.Text;
        row.Selected = true;
        Click(form, "선택 삭제");
        Assert.Equal(92, Saved().Count);
        Assert.DoesNotContain(Saved(), b => b.Name == gone);
        Quit(form);
    }

    [Fact]
    public void RegisterForMondaySavesTheMondayBit()
    {
        BossTimer form = Open();
        form.Controls.OfType<TextBox>().Single().Text = "테스트";
        ThemeInput[] inputs = form.Controls.OfType<ThemeInput>().ToArray();
        // The day picker is the combo whose first item is "매일". Index 1 is the entry the
        // assertions expect to be Monday, with Days equal to 1.
        inputs.Single(c => c.Items.Count > 0 && (string)c.Items[0] == "매일").SelectedIndex = 1;
        // The hour and minute combos are told apart by their item counts, 24 and 60.
        inputs.Single(c => c.Items.Count == 24).Text = "10";
        inputs.Single(c => c.Items.Count == 60).Text = "15";
        Click(form, "보스 등록");
        Boss saved = Saved().Single(b => b.Name == "테스트");
        Assert.Equal(1, saved.Days);
        Assert.Equal(DayOfWeek.Monday, saved.Spawn.DayOfWeek);
        Assert.Equal(new TimeSpan(10, 15, 0), saved.Spawn.TimeOfDay);
        ListViewItem row = List(form).Items.Cast<ListViewItem>().Single(r => r.Text == "테스트");
        // The fifth column shows the day and state text.
        Assert.Equal("월 · 대기", row.SubItems[4].Text);
        Quit(form);
    }
}
