/*
 * Runs a tray-resident window that keeps a list of boss spawn schedules, checks them once a second
 * and raises balloon and sound alerts. The constructor builds the controls and lays them out with
 * ApplyLayout. It then loads the sound settings and the boss list, and only then starts the
 * one-second timer. Each tick hands every Boss to Schedule.Step, saves once if anything changed
 * and rebuilds the list. The boss list, the sound choice and the banner name sit in JSON files in
 * one folder, derived from the data file path. Closing the window only hides it unless a quit
 * command set the quitting flag first, and Main allows one running copy per logon session through
 * a named mutex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows.Forms;

/// <summary>보스 출현과 알림을 등록·관리하는 전체 화면</summary>
public class BossTimer : Form
{
    /// <summary>왼쪽 사이드바 너비</summary>
    const int NavWidth = 184;

    /// <summary>왼쪽 메뉴 사이드바</summary>
    Panel gameSidebar;

    /// <summary>앱 상단 배너의 수정 가능한 서버 이름</summary>
    string serverName = "";
    /// <summary>
    /// bannerTitle and bannerDate reuse the constructor's title and subtitle labels. UpdateBanner
    /// rewrites their text every second, and ApplyLayout places the date and clock in the strip
    /// under the banner image.
    /// </summary>
    Label bannerTitle, bannerDate, bannerClock, bannerEdit;
    /// <summary>
    /// Holds a private copy of the embedded banner image. fixedBannerBounds is the box ApplyLayout
    /// computes for it in content coordinates, and OnPaintBackground scales the image to fit inside
    /// that box.
    /// </summary>
    Image fixedBanner;
    Rectangle fixedBannerBounds;

    /// <summary>x 버튼은 트레이로 숨기고 종료 때만 알림을 멈춤</summary>
    bool quitting;
    /// <summary>
    /// layoutReady stays false until every control exists, so resizes during construction do not
    /// call ApplyLayout. layingOut stops ApplyLayout from re-entering itself while it moves
    /// controls.
    /// </summary>
    bool layoutReady, layingOut;
    /// <summary>
    /// These card rectangles are set by ApplyLayout and painted by OnPaintBackground. They stay
    /// empty until the first layout, and Card skips them while they are empty.
    /// </summary>
    Rectangle inputCard, soundCard, listCard;
    /// <summary>
    /// This is the rounded border drawn around the borderless name TextBox, a little larger than
    /// the box itself.
    /// </summary>
    Rectangle nameFrame;

    /// <summary>앱 세부 계산에 쓰는 콘텐츠 너비</summary>
    int ContentWidth { get { return Math.Max(100, ClientSize.Width - NavWidth); } }

    /// <summary>사이드바 추가</summary>
    void InstallGameSidebar()
    {
        // The sidebar is anchored top, bottom and left so it stretches with the window height. The
        // constructor's anchor reset later leaves only this control alone.
        gameSidebar = new SuiteSidebar { Bounds = new Rectangle(0, 0, NavWidth, ClientSize.Height), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left };
        Controls.Add(gameSidebar);
        // The position of each label selects its action in the click handler below, so reordering
        // this array changes what each button does.
        string[] labels = { "홈 · 보스 등록", "등록된 보스 목록", "알림음 설정", "알림 테스트", "pellador 안내" };
        for (int i = 0; i < labels.Length; i++)
        {
            // index is a fresh copy for each pass because a C# for-loop variable is shared across
            // iterations. Capturing i directly would give every button the value 5.
            int index = i;
            // Buttons stack 52 px apart from y 205, so the fifth button sits at 205 + 4 × 52 =
            // 413.
            RaisedButton b = new RaisedButton { Text = labels[i], Bounds = new Rectangle(12, 205 + i * 52, 160, 43), Tone = Color.FromArgb(60, 43, 25) };
            b.Click += (sender, e) =>
            {
                // Indexes 0 and 1 only move focus to the name box or the list. Index 2 opens the
                // same sound menu as the form's button, placed under this sidebar button. Index 3
                // fires the test alert, and index 4 opens a web page through the shell.
                if (index == 0) name.Focus();
                else if (index == 1) list.Focus();
                else if (index == 2) ShowSoundMenu(b);
                else if (index == 3) Alert("테스트", "보스 알림이 이렇게 표시됩니다.");
                else Process.Start(new ProcessStartInfo("https://guide.example/r/official") { UseShellExecute = true });
            };
            // The buttons are children of the sidebar, not of the form, so the NavWidth shift and
            // the anchor reset, which loop over the form's own Controls, never touch them.
            gameSidebar.Controls.Add(b);
        }
    }

    /// <summary>알림음 설정 파일 경로</summary>
    string SettingsFile { get { return Path.Combine(Path.GetDirectoryName(file), "sound-settings.json"); } }
    /// <summary>
    /// The banner and sound settings files sit next to the boss data file, so a caller that passes
    /// another data path keeps all the files together.
    /// </summary>
    string BannerFile { get { return Path.Combine(Path.GetDirectoryName(file), "banner-settings.json"); } }


    /// <summary>선택한 알림음과 재생 여부</summary>
    [DataContract]
    public class SoundSettings
    {
        /// <summary>
        /// Path only matters when BuiltIn is "custom". It points at the copy ChooseSound made, not
        /// at the file the user picked.
        /// </summary>
        [DataMember] public string Path;
        [DataMember] public bool Enabled;
        /// <summary>
        /// BuiltIn holds a built-in sound id, "windows" or "custom". LoadSettings replaces any
        /// other value with "bell".
        /// </summary>
        [DataMember] public string BuiltIn;
    }

    /// <summary>앱 상단 서버 이름 설정</summary>
    [DataContract]
    public class BannerSettings
    {
        /// <summary>
        /// Server may be missing from the file; LoadBanner turns a null into an empty string.
        /// </summary>
        [DataMember] public string Server;
    }
    /// <summary>화면에 보일 이름과 시간입니다.</summary>
    List<Boss> bosses = new List<Boss>();
    /// <summary>
    /// The default data path is under the user's local application data. The settings files and the
    /// sounds folder are derived from its directory.
    /// </summary>
    readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BossTimerSpawn", "schedules-valnolio-classic.json");
    readonly ListView list = new ListView();
    readonly TextBox name = new TextBox();
    readonly ThemeInput hour = new ThemeInput();
    readonly ThemeInput minute = new ThemeInput();
    /// <summary>
    /// soundPath and soundId are the current sound choice. soundStream keeps the generated WAV
    /// bytes alive while the player reads them, and PlaySound disposes the previous stream before
    /// it makes a new one.
    /// </summary>
    string soundPath = "";
    string soundId = "bell";
    MemoryStream soundStream;
    Label soundName = new Label();
    readonly SoundPlayer player = new SoundPlayer();
    /// <summary>
    /// This flag starts true so that setting up the sound checkbox in the constructor cannot call
    /// SaveSettings before LoadSettings has run. LoadSettings clears it.
    /// </summary>
    bool loadingSettings = true;
    readonly ThemeInput day = new ThemeInput();
    readonly ThemeInput before = new ThemeInput();
    readonly ThemeCheckBox sound = new ThemeCheckBox();
    readonly NotifyIcon tray = new NotifyIcon();
    readonly System.Windows.Forms.Timer shineTimer = new System.Windows.Forms.Timer();
    /// <summary>
    /// This is a Forms timer, so its ticks run on the UI thread and can touch controls and the boss
    /// list without locking.
    /// </summary>
    readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
    readonly Label status = new Label();

    /// <summary>VALNOLIO 화면 구성</summary>
    public BossTimer() : this(null) { }

    /// <summary>테스트처럼 임시 경로를 쓸 때 사용</summary>
    public BossTimer(string dataFile)
    {
        // A null path keeps the default; any other path replaces it before anything reads file.
        if (dataFile != null) file = dataFile;
        Text = "보스타이머 · VALNOLIO 다크 골드 1.0";
        // Setting Size raises OnResize, which does nothing yet because layoutReady is still false.
        Size = new Size(1100, 900);
        MinimumSize = new Size(900, 700);
        // ResizeRedraw together with double buffering repaints the painted cards and banner on
        // every size change without flicker.
        SetStyle(ControlStyles.ResizeRedraw, true);
        DoubleBuffered = true;
        ForeColor = Color.FromArgb(222, 232, 245);
        Font = new Font("맑은 고딕", 10f);
        BackColor = Color.FromArgb(7, 14, 19);
        StartPosition = FormStartPosition.CenterScreen;
        var title = new Label { Text = "보스타이머", Font = new Font("맑은 고딕", 18f, FontStyle.Bold), AutoSize = true, ForeColor = Color.FromArgb(255, 222, 166), BackColor = Color.Transparent, Location = new Point(96, 18) };
        var dateLabel = new Label { Text = "이름 · 요일 · 시간만 설정하고 보스를 등록하세요.", AutoSize = true, ForeColor = Color.FromArgb(192, 211, 239), BackColor = Color.Transparent, Location = new Point(98, 57) };
        Controls.Add(title); Controls.Add(dateLabel);
        bannerTitle = title; bannerDate = dateLabel;
        title.AutoSize = false; title.AutoEllipsis = true; title.Cursor = Cursors.Hand;
        title.Click += (s, e) => EditServerName();
        dateLabel.AutoSize = false;
        bannerClock = new Label { AutoSize = false, Font = new Font("맑은 고딕", 20f, FontStyle.Bold), ForeColor = Color.FromArgb(255, 222, 166), BackColor = Color.Transparent, TextAlign = ContentAlignment.MiddleRight };
        Controls.Add(bannerClock);
        bannerEdit = new Label { Text = "서버 이름 설정", Font = new Font("맑은 고딕", 9f), ForeColor = Color.FromArgb(167, 187, 207), BackColor = Color.Transparent, Cursor = Cursors.Hand, TextAlign = ContentAlignment.MiddleRight };
        bannerEdit.Click += (s, e) => EditServerName();
        Controls.Add(bannerEdit);
        // Image.FromStream needs its stream to stay open for the image's lifetime. Copying the
        // image into a new Bitmap lets both the stream and the temporary image be disposed right
        // away.
        using (Stream banner = Assembly.GetExecutingAssembly().GetManifestResourceStream("BossTimer.Banner"))
        using (Image loaded = Image.FromStream(banner))
        fixedBanner = new Bitmap(loaded);
        // The title and edit link are hidden, leaving the date and a smaller 14-point clock under
        // the banner. UpdateBanner fills them in now so they are not blank until the first tick.
        title.Visible = false; dateLabel.AutoSize = false; bannerEdit.Visible = false; bannerClock.Font = new Font("맑은 고딕", 14f, FontStyle.Bold); UpdateBanner();

        // These positions are provisional; ApplyLayout recomputes them from the window width once
        // every control exists.
        AddLabel("보스 이름", 26, 104); name.SetBounds(26, 130, 200, 30); Controls.Add(name);
        // The order of the day picker matters: Register reads index 0 as every day, 1 to 7 as
        // Monday to Sunday, and 8 as a one-time spawn.
        AddLabel("출현 요일", 250, 104); day.SetBounds(250, 130, 230, 30); day.Items.AddRange(new object[] { "매일", "월요일", "화요일", "수요일", "목요일", "금요일", "토요일", "일요일", "1회" }); day.SelectedIndex = 0; Controls.Add(day);
        AddLabel("출현 시간 · 직접 입력 / 목록 선택", 26, 176);
        hour.SetBounds(26, 203, 90, 30);
        minute.SetBounds(150, 203, 90, 30);
        // The boxes offer two-digit entries but also accept typed text, which Register parses and
        // range-checks.
        for (int h = 0; h < 24; h++) hour.Items.Add(h.ToString("00"));
        for (int m = 0; m < 60; m++) minute.Items.Add(m.ToString("00"));
        // The boxes are pre-filled with the current time. Register places a one-time entry at that
        // time today, but seconds have already passed, so the time is not after now and the entry
        // moves to tomorrow.
        hour.Text = DateTime.Now.Hour.ToString("00");
        minute.Text = DateTime.Now.Minute.ToString("00");
        Controls.Add(hour); Controls.Add(minute); AddLabel("시", 120, 206); AddLabel("분", 245, 206);
        RaisedButton choose = ButtonAt("알림음 선택", 26, 252, 125);
        choose.Click += (s, e) => ShowSoundMenu(choose); var preview = ButtonAt("미리 듣기", 160, 252, 110);
        preview.Click += (s, e) => PlaySound(true);
        var useDefault = ButtonAt("기본음 사용", 280, 252, 120);
        useDefault.Click += (s, e) => SelectBuiltIn("bell");
        soundName.SetBounds(415, 258, 405, 30); soundName.BackColor = Color.Transparent; soundName.ForeColor = Color.FromArgb(174, 193, 215); soundName.AutoEllipsis = true;
        Controls.Add(soundName);
        // The loadingSettings check keeps the constructor's default and LoadSettings from writing
        // the file back before and while it restores the Checked value.
        sound.CheckedChanged += (s, e) => { if (!loadingSettings) SaveSettings(); }; AddLabel("몇 분 전 알림 (0 = 정각)", 500, 104);
        // The drop-down offers 0 to 60 minutes, but typed values up to 1439 still pass Register's
        // own check.
        before.SetBounds(500, 130, 180, 30); before.Maximum = 1439; for (int m = 0; m <= 60; m++) before.Items.Add(m.ToString());
        before.Value = 5; Controls.Add(before);
        sound.BackColor = Color.Transparent; sound.ForeColor = Color.FromArgb(212, 225, 242); sound.Text = "알림 소리"; sound.Checked = true; sound.SetBounds(500, 203, 120, 30);
        Controls.Add(sound);
        // ButtonAt gives this button a gold tone because of its text, and ApplyLayout later finds
        // it by that same text.
        var add = ButtonAt("보스 등록", 700, 129, 125);
        add.Click += (s, e) => Register();

        list.SetBounds(26, 320, 800, 230);
        list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        list.BorderStyle = BorderStyle.None; list.BackColor = Color.FromArgb(11, 20, 27); list.ForeColor = Color.FromArgb(222, 232, 245); list.View = View.Details;
        list.ShowItemToolTips = true; list.FullRowSelect = true; list.MultiSelect = false; list.HideSelection = false;
        list.Columns.Add("보스", 160); list.Columns.Add("다음 출현", 190); list.Columns.Add("남은 시간", 150);
        list.Columns.Add("알림", 120); list.Columns.Add("반복 / 상태", 180);
        Controls.Add(list);

        var remove = ButtonAt("선택 삭제", 225, 570, 120); remove.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        // The handler removes the Boss stored in the row's Tag, so the list's sorting by spawn
        // time does not affect which entry is removed.
        remove.Click += (s, e) => { if (list.SelectedItems.Count == 0) return; bosses.Remove((Boss)list.SelectedItems[0].Tag); Save(); RefreshList(); };
        var testButton = ButtonAt("알림 테스트", 360, 570, 125); testButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        testButton.Click += (s, e) => Alert("테스트", "보스 알림이 이렇게 표시됩니다.");
        var quit = ButtonAt("완전히 종료", 690, 570, 135); quit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        // quitting is set first so the FormClosing handler lets this close go through instead of
        // hiding the window in the tray.
        quit.Click += (s, e) => { quitting = true; Close(); };
        status.SetBounds(26, 620, 800, 30); status.Anchor = AnchorStyles.Bottom | AnchorStyles.Left; status.BackColor = Color.Transparent; status.ForeColor = Color.FromArgb(147, 169, 195); status.Font = new Font("맑은 고딕", 9f);
        status.Text = "시어·제니스: 23~24시 랜덤, 제보상 대체로 23:40 이내. 구간 시작만 알립니다. X는 숨기기입니다.";
        Controls.Add(status);
        using (Stream icon = Assembly.GetExecutingAssembly().GetManifestResourceStream("BossTimer.Icon")) Icon = new Icon(icon);
        tray.Icon = Icon; tray.Text = "보스 타이머 · 출현 시각";
        // The tray icon is visible from startup, so a hidden window can always come back through a
        // double-click or the menu.
        tray.Visible = true;
        tray.DoubleClick += (s, e) => Restore();
        var menu = new ContextMenuStrip();
        menu.Items.Add("열기", null, (s, e) => Restore());
        menu.Items.Add("완전히 종료", null, (s, e) => { quitting = true; Close(); });
        tray.ContextMenuStrip = menu;

        // Only these four inputs get the dark input colours; the day picker keeps its own.
        Control[] inputs = { name, hour, minute, before };
        foreach (Control input in inputs) { input.BackColor = Color.FromArgb(17, 28, 37); input.ForeColor = Color.FromArgb(235, 242, 251); }
        // The name box is borderless and smaller than nameFrame; OnPaintBackground draws the
        // rounded border around it.
        name.BorderStyle = BorderStyle.None;
        name.SetBounds(35, 135, 182, 24);
        // Owner drawing is on only to paint gold headers. Rows and cells fall back to default
        // drawing, so the per-item colours set in RefreshList still show.
        list.OwnerDraw = true;
        list.DrawColumnHeader += (s, e) =>
        {
            using (SolidBrush header = new SolidBrush(Color.FromArgb(17, 28, 37))) e.Graphics.FillRectangle(header, e.Bounds);
            TextRenderer.DrawText(e.Graphics, e.Header.Text, list.Font, new Rectangle(e.Bounds.X + 8, e.Bounds.Y, e.Bounds.Width - 8, e.Bounds.Height), Color.FromArgb(227, 190, 126), TextFormatFlags.VerticalCenter);
        };
        list.DrawItem += (s, e) => e.DrawDefault = true;
        list.DrawSubItem += (s, e) => e.DrawDefault = true;

        InstallGameSidebar();
        // Every control except the sidebar gets plain top-left anchoring, which replaces the
        // anchors set above. On resize, ApplyLayout alone places them, and WinForms anchoring does
        // not move them a second time.
        foreach (Control control in Controls) if (control != gameSidebar) control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        // This is set only after all controls and the sidebar exist, so the call below is the
        // first real layout.
        layoutReady = true;
        ApplyLayout();

        // Settings load before the boss list so the sound state is final before any alert, and the
        // timer starts last so its first tick sees the loaded bosses. LoadData can throw after
        // showing a message, which ends construction.
        LoadSettings();
        LoadData(); RefreshList();
        timer.Interval = 1000; timer.Tick += (s, e) => TickTimers(); timer.Start();
        FormClosing += (s, e) =>
        {
            // Closing without quitting only hides the form, except at Windows logoff or shutdown.
            // The timer keeps running from the tray.
            if (!quitting && e.CloseReason != CloseReason.WindowsShutDown) { e.Cancel = true; Hide(); tray.ShowBalloonTip(2500, "보스 타이머", "알림 영역에서 실행 중입니다. 아이콘을 두 번 클릭하면 열립니다.", ToolTipIcon.Info); return; }
            // Execution gets here only when quitting or during a Windows shutdown. The timers stop
            // before saving so no tick changes the bosses in the middle of a save.
            timer.Stop();
            shineTimer.Stop();
            shineTimer.Dispose();
            // Save and SaveSettings report failures in the status label rather than throwing, so
            // disposal still runs.
            Save(); SaveSettings(); player.Dispose(); if (soundStream != null) soundStream.Dispose(); if (fixedBanner != null) fixedBanner.Dispose(); tray.Dispose();
        };
    }

    /// <summary>배경, 배너, 카드와 이름 칸 테두리를 그림</summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
        // The handler clears the background, then shifts the origin right by NavWidth. Every
        // rectangle from ApplyLayout is kept in content coordinates, so this lands it beside the
        // sidebar.
        Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias; g.Clear(Color.FromArgb(8, 12, 18));
        g.TranslateTransform(NavWidth, 0);
        if (fixedBanner != null && fixedBannerBounds.Width > 0)
        {
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // The image is scaled to fit inside the box. For a 1200×300 image in an 868×217 box,
            // both ratios come to about 0.723, so the image fills the box with no margins. A box
            // with a different ratio leaves equal margins on both sides.
            double scale = Math.Min((double)fixedBannerBounds.Width / fixedBanner.Width, (double)fixedBannerBounds.Height / fixedBanner.Height);
            int w = (int)(fixedBanner.Width * scale), h = (int)(fixedBanner.Height * scale);
            g.DrawImage(fixedBanner, new Rectangle(fixedBannerBounds.X + (fixedBannerBounds.Width - w) / 2,
                                                   fixedBannerBounds.Y + (fixedBannerBounds.Height - h) / 2, w, h));
        }

        // This card is the 34-px strip right under the banner that holds the date and clock
        // labels.
        Card(g, new Rectangle(16, fixedBannerBounds.Bottom, ContentWidth - 32, 34));
        Card(g, inputCard);
        Card(g, soundCard);
        Card(g, listCard);
        // A divider line is drawn 39 px below the list card's top edge.
        using (Pen line = new Pen(Color.FromArgb(39, 51, 60))) g.DrawLine(line, 26, listCard.Top + 39, ContentWidth - 26, listCard.Top + 39);
        using (Pen border = new Pen(Color.FromArgb(67, 82, 92))) using (GraphicsPath p = RaisedButton.Round(nameFrame, 5)) g.DrawPath(border, p);
    }

    /// <summary>창 크기가 바뀌면 다시 배치</summary>
    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // layoutReady keeps this from running during construction. Invalidate(true) also repaints
        // the child controls, because the cards painted behind them have moved.
        if (layoutReady) { ApplyLayout(); Invalidate(true); }
    }
    /// <summary>
    /// Forces an immediate full repaint once a drag-resize ends.
    /// </summary>
    protected override void OnResizeEnd(EventArgs e) { base.OnResizeEnd(e); Invalidate(true); Update(); }

    /// <summary>이름으로 글자 시작 위치</summary>
    void PositionLabel(string text, int x, int y)
    {
        // Finds the first Label whose text matches exactly. If no text matches, nothing moves.
        Label label = Controls.OfType<Label>().FirstOrDefault(l => l.Text == text);
        if (label != null) label.Location = new Point(x, y);
    }

    /// <summary>이름으로 버튼 위치와 세로 높이를 지정</summary>
    void PositionButton(string text, int x, int y, int width)
    {
        // Finds the first RaisedButton whose text matches exactly. If none matches, nothing moves;
        // the height is always set to 40.
        RaisedButton button = Controls.OfType<RaisedButton>().FirstOrDefault(c => c.Text == text);
        if (button != null) button.SetBounds(x, y, width, 40);
    }

    /// <summary>표시 목록의 너비를 비율과 화면 폭으로 나눔</summary>
    void FitColumns()
    {
        // The method returns without change unless there are exactly five columns and the list is
        // at least 100 px wide.
        if (list.Columns.Count != 5 || list.ClientSize.Width < 100) return;
        int width = list.ClientSize.Width;
        double[] ratios = { 0.22, 0.25, 0.19, 0.13, 0.21 };
        int used = 0;
        // With a width of 800 the first four columns become 176, 200, 152 and 104, which uses 632
        // px.
        for (int i = 0; i < 4; i++)
        {
            int size = (int)(width * ratios[i]);
            // Widths are assigned only when they differ, so the refresh every second does not
            // resize columns that already fit.
            if (list.Columns[i].Width != size) list.Columns[i].Width = size;
            used += size;
        }
        // The last column takes the remainder, including rounding losses, but keeps at least 20
        // px. In the example above it gets 168.
        int last = Math.Max(20, width - used);
        if (list.Columns[4].Width != last) list.Columns[4].Width = last;
    }

    /// <summary>제목·입력·목록의 크기와 위치를 창 폭에 맞게 다시 배치</summary>
    void ApplyLayout()
    {
        if (layingOut || ContentWidth < 100) return;
        // SuspendLayout is paired with the finally block, so layout resumes and layingOut is
        // cleared even if a step throws.
        layingOut = true; SuspendLayout();
        try
        {
            int w = ContentWidth, clientHeight = ClientSize.Height;
            // When the content is narrower than 760 px, the sound row uses narrower buttons and
            // moves the sound name to a line of its own.
            bool narrow = w < 760;
            // 배너 비율을 유지합니다.
            const int bannerTop = 0;
            // The banner height follows the image's aspect ratio across the content width minus 32
            // px, capped at 300. Without an image it is one third of that width. With w 900 and a
            // 4:1 image, this gives 868 / 4 = 217.
            int bannerHeight = Math.Min(300, fixedBanner == null ? (w - 32) / 3 : (int)((w - 32) * (double)fixedBanner.Height / fixedBanner.Width));
            // The row coordinates below assume a 40-px banner. bannerShift pushes every later row
            // down by the extra height, for example 177 px for a 217-px banner.
            int bannerShift = bannerHeight - 40;
            fixedBannerBounds = new Rectangle(16, bannerTop + 12, w - 32, bannerHeight);
            if (bannerTitle != null)
            {
                bannerDate.SetBounds(26, fixedBannerBounds.Bottom + 6, w - 230, 23);
                bannerClock.SetBounds(w - 194, fixedBannerBounds.Bottom + 1, 160, 30);
            }

            // The input card has three equal fields. At w 900, innerW is 848 and fieldW is (848 −
            // 32) / 3 = 272, so the columns start at 26, 314 and 602. The last box runs to 26 px
            // from the right edge, which is also 272 px wide.
            int gap = 16, innerW = w - 52, fieldW = (innerW - gap * 2) / 3;
            inputCard = new Rectangle(16, 98 + bannerShift, w - 32, 144);
            int second = 26 + fieldW + gap, third = second + fieldW + gap;
            PositionLabel("보스 이름", 26, 104 + bannerShift); PositionLabel("출현 요일", second, 104 + bannerShift); PositionLabel("몇 분 전 알림 (0 = 정각)", third, 104 + bannerShift);
            PositionLabel("출현 시간 · 직접 입력 / 목록 선택", 26, 176 + bannerShift); PositionLabel("시", 120, 206 + bannerShift); PositionLabel("분", 245, 206 + bannerShift);
            hour.SetBounds(26, 203 + bannerShift, 90, 30); minute.SetBounds(150, 203 + bannerShift, 90, 30);
            // The name box sits 9 px inside nameFrame and is 18 px narrower than it.
            nameFrame = new Rectangle(26, 130 + bannerShift, fieldW, 29); name.SetBounds(35, 135 + bannerShift, fieldW - 18, 22);
            day.SetBounds(second, 130 + bannerShift, fieldW, 30); before.SetBounds(third, 130 + bannerShift, w - 26 - third, 30);
            PositionButton("보스 등록", w - 151, 197 + bannerShift, 125); sound.SetBounds(290, 201 + bannerShift, 120, 30);

            // A narrow layout gives the sound card 86 px so the sound name fits on its own row at
            // y 296 under the buttons.
            int soundH = narrow ? 86 : 56; soundCard = new Rectangle(16, 248 + bannerShift, w - 32, soundH);
            PositionButton("알림음 선택", 26, 252 + bannerShift, narrow ? 110 : 125);
            PositionButton("미리 듣기", narrow ? 146 : 160, 252 + bannerShift, narrow ? 95 : 110);
            PositionButton("기본음 사용", narrow ? 251 : 280, 252 + bannerShift, narrow ? 110 : 120);
            if (narrow) soundName.SetBounds(26, 296 + bannerShift, w - 52, 25); else soundName.SetBounds(415, 258 + bannerShift, w - 441, 30);
            // The list card runs from 8 px below the sound card to 102 px above the bottom, with a
            // minimum height of 60 px. The list inside keeps 8-px margins and a minimum height of
            // 40 px.
            int listTop = soundCard.Bottom + 8, bottomBarTop = clientHeight - 102;
            listCard = new Rectangle(16, listTop, w - 32, Math.Max(60, bottomBarTop - listTop));
            list.SetBounds(26, listTop + 8, w - 52, Math.Max(40, listCard.Height - 16));
            // The bottom buttons sit 90 px above the client bottom, and the quit button is kept
            // 151 px from the right edge.
            int buttonTop = clientHeight - 90; PositionButton("선택 삭제", 26, buttonTop, 110); PositionButton("알림 테스트", 146, buttonTop, 120); PositionButton("완전히 종료", w - 151, buttonTop, 125);
            status.SetBounds(26, clientHeight - 43, w - 52, 38);
            // All positions above are in content coordinates. This final pass moves every form
            // control except the sidebar right by NavWidth, matching the TranslateTransform in
            // OnPaintBackground.
            foreach (Control control in Controls) if (control != gameSidebar) control.Left += NavWidth;
            FitColumns();
        }
        finally { ResumeLayout(false); layingOut = false; }
    }

    /// <summary>둥근 카드 배경을 그림</summary>
    void Card(Graphics g, Rectangle r)
    {
        // Small or empty rectangles are skipped: before the first layout the card rectangles are
        // empty, and LinearGradientBrush throws on a rectangle with zero width or height.
        if (r.Width < 16 || r.Height < 16) return;
        using (GraphicsPath p = RaisedButton.Round(r, 7))
        using (LinearGradientBrush brush = new LinearGradientBrush(r, Color.FromArgb(14, 24, 32), Color.FromArgb(9, 17, 23), 90f)) { g.FillPath(brush, p); using (Pen pen = new Pen(Color.FromArgb(119, 96, 57))) g.DrawPath(pen, p); }
    }

    /// <summary>화면 항목 추가</summary>
    void AddLabel(string text, int x, int y)
    { Controls.Add(new Label { Text = text, AutoSize = true, BackColor = Color.Transparent, ForeColor = Color.FromArgb(163, 185, 212), Location = new Point(x, y) }); }

    /// <summary>버튼을 만들어 화면에 추가</summary>
    RaisedButton ButtonAt(string text, int x, int y, int w)
    { RaisedButton b = new RaisedButton { Text = text, Location = new Point(x, y), Size = new Size(w, 40) }; if (text == "보스 등록") b.Tone = Color.FromArgb(139, 96, 38); else b.Tone = Color.FromArgb(25, 38, 49); Controls.Add(b); return b; }

    /// <summary>화면의 날짜와 시간을 최신화</summary>
    void UpdateBanner()
    {
        // Does nothing until the constructor has assigned the banner labels.
        if (bannerTitle == null) return;
        DateTime now = DateTime.Now;
        // The server name is appended only when it has non-blank text.
        bannerTitle.Text = string.IsNullOrWhiteSpace(serverName) ? "보스타이머" : "보스타이머 · " + serverName;
        // The ko-KR culture spells the weekday in Korean whatever the system culture is.
        bannerDate.Text = now.ToString("yyyy년 M월 d일 dddd", CultureInfo.GetCultureInfo("ko-KR"));
        bannerClock.Text = now.ToString("HH:mm:ss");
    }


    /// <summary>서버 이름을 불러옴</summary>
    void LoadBanner()
    {
        // 읽지 못하면 기본 제목만 남김
        try { if (File.Exists(BannerFile)) using (FileStream stream = File.OpenRead(BannerFile)) serverName = ((BannerSettings)new DataContractJsonSerializer(typeof(BannerSettings)).ReadObject(stream)).Server ?? ""; }
        catch { serverName = ""; }
    }

    /// <summary>서버 이름을 저장</summary>
    void SaveBanner()
    {
        // 저장 실패는 창 사용을 막지 않음
        try { Directory.CreateDirectory(Path.GetDirectoryName(file)); using (FileStream stream = File.Create(BannerFile)) new DataContractJsonSerializer(typeof(BannerSettings)).WriteObject(stream, new BannerSettings { Server = serverName }); }
        catch (Exception error) { MessageBox.Show("서버 이름을 저장하지 못했습니다.\n" + error.Message); }
    }

    /// <summary>서버 이름 설정 창을 보여줌</summary>
    void EditServerName()
    {
        // The modal dialog copies the main form's font, colours and icon, and ShowDialog(this)
        // centres it on the form.
        using (Form dialog = new Form { Text = "서버 이름 설정", ClientSize = new Size(380, 165), FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, StartPosition = FormStartPosition.CenterParent, BackColor = Color.FromArgb(11, 20, 27), ForeColor = ForeColor, Font = Font, Icon = Icon })
        {
            dialog.Controls.Add(new Label { Text = "배너에 표시할 서버 이름", AutoSize = true, Location = new Point(20, 18) });
            // The box is pre-filled with the current name, and MaxLength limits input to 30
            // characters.
            TextBox input = new TextBox { Text = serverName, MaxLength = 30, Bounds = new Rectangle(20, 48, 340, 28), BackColor = Color.FromArgb(17, 28, 37), ForeColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            dialog.Controls.Add(input);
            RaisedButton save = new RaisedButton { Text = "저장", Bounds = new Rectangle(150, 105, 100, 36), Tone = Color.FromArgb(139, 111, 58) }; dialog.Controls.Add(save);
            RaisedButton cancel = new RaisedButton { Text = "취소", Bounds = new Rectangle(260, 105, 100, 36), Tone = Color.FromArgb(25, 38, 49) }; dialog.Controls.Add(cancel);
            // Saving trims the text, writes the file and refreshes the banner at once instead of
            // waiting for the next tick.
            save.Click += (s, e) => { serverName = input.Text.Trim(); SaveBanner(); UpdateBanner(); dialog.DialogResult = DialogResult.OK; dialog.Close(); };
            cancel.Click += (s, e) => dialog.Close();
            // Enter does the same as the save button. SuppressKeyPress keeps the key from reaching
            // the single-line box. Escape closes without saving.
            input.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return) { serverName = input.Text.Trim(); SaveBanner(); UpdateBanner(); dialog.Close(); e.SuppressKeyPress = true; } else if (e.KeyCode == Keys.Escape) dialog.Close(); };
            // Focus and selection wait for Shown because the input cannot take focus before the
            // dialog is visible.
            dialog.Shown += (s, e) => { input.Focus(); input.SelectAll(); };
            dialog.ShowDialog(this);
        }
    }

    /// <summary>기본 제공 알림음으로 바꾸고 화면과 설정에 반영합니다.</summary>
    void SelectBuiltIn(string id)
    {
        // Any sound already playing is stopped. soundPath is cleared because only "custom" uses
        // it; the copied WAV file stays on disk.
        player.Stop();
        soundId = id;
        soundPath = "";
        UpdateSoundName(); SaveSettings();
    }

    /// <summary>
    /// Builds a fresh menu on each call from the parallel BuiltInSounds.Ids and Names arrays.
    /// </summary>
    void ShowSoundMenu(Control anchor)
    {
        ContextMenuStrip menu = new ContextMenuStrip { BackColor = Color.FromArgb(14, 24, 32), ForeColor = Color.FromArgb(238, 225, 196), ShowImageMargin = false };
        for (int i = 0; i < BuiltInSounds.Ids.Length; i++)
        {
            // id is declared inside the loop, so each menu item's handler keeps its own value.
            string id = BuiltInSounds.Ids[i];
            // A check mark goes on the current choice.
            ToolStripMenuItem item = new ToolStripMenuItem(BuiltInSounds.Names[i]) { Checked = soundId == id };
            item.Click += (s, e) => SelectBuiltIn(id);
            menu.Items.Add(item);
        }
        menu.Items.Add(new ToolStripSeparator());
        ToolStripMenuItem builtIn = new ToolStripMenuItem("Windows 기본음") { Checked = soundId == "windows" };
        builtIn.Click += (s, e) => SelectBuiltIn("windows");
        menu.Items.Add(builtIn);
        menu.Items.Add("내 WAV 파일 선택…", null, (s, e) => ChooseSound());
        // Disposal is posted with BeginInvoke, so it runs after the current close and click
        // handling has finished rather than inside it.
        menu.Closed += (s, e) => BeginInvoke((Action)(() => menu.Dispose()));
        // The menu opens just below the anchor control.
        menu.Show(anchor, new Point(0, anchor.Height));
    }

    /// <summary>선택한 알림음을 보여줌</summary>
    void UpdateSoundName()
    {
        // A custom sound shows only its file name. Built-in ids get their display name from
        // BuiltInSounds.Name.
        soundName.Text = "현재 알림음: " + (soundId == "custom" ? Path.GetFileName(soundPath) : soundId == "windows" ? "Windows 기본음" : BuiltInSounds.Name(soundId));
    }

    /// <summary>WAV 사용</summary>
    void ChooseSound()
    {
        using (OpenFileDialog dialog = new OpenFileDialog { Title = "알림음 WAV 파일 선택", Filter = "WAV 소리 파일 (*.wav)|*.wav", CheckFileExists = true })
        {
            // If the dialog is cancelled, the current sound is left unchanged.
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            try
            {
                // Loading the picked file into a throwaway SoundPlayer rejects files it cannot
                // read before anything is copied or saved.
                using (SoundPlayer probe = new SoundPlayer(dialog.FileName)) probe.Load();
                string folder = Path.Combine(Path.GetDirectoryName(file), "sounds");
                Directory.CreateDirectory(folder);
                // The file is copied under a unique name into a sounds folder next to the data.
                // Later changes to the original do not affect alerts, and repeated picks never
                // overwrite each other.
                string copied = Path.Combine(folder, "alarm-" + Guid.NewGuid().ToString("N") + ".wav");
                File.Copy(dialog.FileName, copied);
                // The choice changes only after the copy succeeds. Any earlier failure ends in the
                // catch with the old choice still in place.
                soundPath = copied; soundId = "custom"; UpdateSoundName(); SaveSettings();
            }
            catch (Exception error) { MessageBox.Show("이 소리를 사용할 수 없습니다. PCM WAV 파일을 선택하세요.\n" + error.Message); }
        }
    }

    /// <summary>선택한 소리를 재생</summary>
    void PlaySound(bool preview)
    {
        try
        {
            // The player is reset and the last generated stream is freed, so each call starts
            // clean and generated buffers do not pile up.
            player.Stop();
            player.Stream = null;
            player.SoundLocation = "";
            if (soundStream != null) { soundStream.Dispose(); soundStream = null; }
            // The "windows" choice skips SoundPlayer and plays the system exclamation sound.
            if (soundId == "windows") { SystemSounds.Exclamation.Play(); return; }
            if (soundId == "custom") player.SoundLocation = soundPath;
            else { soundStream = new MemoryStream(BuiltInSounds.Create(soundId), false); player.Stream = soundStream; }
            // Load raises any format error here, inside the try. On failure the catch plays the
            // system sound and shows a message box only for a preview, so tray alerts never open a
            // dialog.
            player.Load(); player.Play();
        }
        catch (Exception error) { SystemSounds.Exclamation.Play(); status.Text = "선택한 알림음 재생 실패 · 기본음으로 알렸습니다."; if (preview) MessageBox.Show("선택한 알림음을 재생하지 못했습니다.\n" + error.Message); }
    }

    /// <summary>알림음 설정을 저장</summary>
    void SaveSettings()
    {
        // Writes the current path, the checkbox state and the sound id, creating the data folder
        // first.
        try { Directory.CreateDirectory(Path.GetDirectoryName(file)); using (FileStream stream = File.Create(SettingsFile)) new DataContractJsonSerializer(typeof(SoundSettings)).WriteObject(stream, new SoundSettings { Path = soundPath, Enabled = sound.Checked, BuiltIn = soundId }); }
        catch (Exception error) { status.Text = "알림음 설정 저장 실패: " + error.Message; }
    }

    /// <summary>저장된 알림음을 복원</summary>
    void LoadSettings()
    {
        // The flag is set so that assigning sound.Checked below does not write the file back.
        loadingSettings = true;
        try
        {
            try
            {
                if (File.Exists(SettingsFile))
                {
                    using (FileStream stream = File.OpenRead(SettingsFile))
                    {
                        SoundSettings saved = (SoundSettings)new DataContractJsonSerializer(typeof(SoundSettings)).ReadObject(stream);
                        soundPath = saved.Path ?? "";
                        // With no BuiltIn value, a stored path means "custom" and an empty path
                        // means "bell".
                        soundId = saved.BuiltIn ?? (string.IsNullOrEmpty(soundPath) ? "bell" : "custom");
                        // Any other unknown id falls back to "bell".
                        if (soundId != "custom" && soundId != "windows" && !BuiltInSounds.Ids.Contains(soundId)) soundId = "bell";
                        sound.Checked = saved.Enabled;
                    }
                }
            }
            catch (Exception error) { status.Text = "알림음 설정 읽기 실패: " + error.Message; }
        }
        finally { loadingSettings = false; UpdateSoundName(); }
    }

    /// <summary>트레이 아이콘에서 창 복원</summary>
    void Restore() { Show(); WindowState = FormWindowState.Normal; Activate(); }

    /// <summary>새 보스를 저장하고 목록 표시를 갱신</summary>
    void Register()
    {
        // The checks run in this order: name, minutes-before, time, day. The first failure shows a
        // message and stops without changing anything.
        if (string.IsNullOrWhiteSpace(name.Text)) { MessageBox.Show("보스 이름을 입력하세요."); return; }
        int spawnHour, spawnMinute, alertBefore = 0;
        // The text is parsed directly; 1439 minutes is one minute short of a day.
        if (!int.TryParse(before.Text, out alertBefore) || alertBefore < 0 || alertBefore > 1439) { MessageBox.Show("알림 시간은 0~1439분으로 입력하세요."); return; }
        if (!int.TryParse(hour.Text, out spawnHour) || spawnHour < 0 || spawnHour > 23 ||
            !int.TryParse(minute.Text, out spawnMinute) || spawnMinute < 0 || spawnMinute > 59)
        { MessageBox.Show("시는 0~23, 분은 0~59로 입력하세요."); return; }
        int pickedDay = day.SelectedIndex;
        if (pickedDay < 0) { MessageBox.Show("출현 요일을 목록에서 선택하세요."); return; }
        // Picker index 1 through 7 becomes bit i - 1, so Monday is 1 and Sunday (index 7) is 64,
        // as Schedule.Days and Next read them. Index 8 gives mask 0 for a one-time entry.
        int mask = pickedDay == 8 ? 0 : pickedDay == 0 ? 127 : 1 << (pickedDay - 1);
        DateTime now = DateTime.Now;
        // A one-time entry is placed today at the given time and moved to tomorrow if that time
        // has passed; for example, 09:00 entered at 14:10 becomes tomorrow at 09:00. Repeating
        // entries use Schedule.Next, which returns the first matching day strictly after now.
        DateTime next = mask == 0 ? now.Date.AddHours(spawnHour).AddMinutes(spawnMinute) : Schedule.Next(mask, spawnHour, spawnMinute, now);
        if (mask == 0 && next <= now) next = next.AddDays(1);
        // The name is trimmed, and Spawn is filled in so the first tick has a target.
        // WindowMinutes keeps its default of 0, so the entry is a fixed-time boss.
        bosses.Add(new Boss { Name = name.Text.Trim(), Days = mask, Hour = spawnHour, Minute = spawnMinute, Spawn = next, Before = alertBefore });
        // The name box is cleared only after a successful registration.
        Save(); RefreshList(); name.Clear();
    }

    /// <summary>1초마다 출현 시각을 확인</summary>
    void TickTimers()
    {
        UpdateBanner();
        bool changed = false;
        DateTime now = DateTime.Now; List<string> alerts = new List<string>();
        foreach (Boss boss in bosses)
        {
            // Spawn is read before Step because Step may move it to the next occurrence; the alert
            // shows the time that fired.
            DateTime old = boss.Spawn;
            // The |= operator keeps changed true once any boss changes, so a single Save covers
            // the whole tick.
            changed |= Schedule.Step(boss, now, out bool notify);
            if (notify) alerts.Add(boss.Name + " · " + old.ToString("MM-dd HH:mm") + (boss.WindowMinutes > 0 ? " 랜덤 출현 구간 시작 (23~24시, 제보상 대체로 23:40 이내)" : ""));
        }
        if (changed) Save();
        // All alerts in one tick are combined into one balloon with at most four lines and a count
        // of the rest. For example, six alerts show four lines plus "외 2건".
        if (alerts.Count > 0) Alert("보스 출현 알림 · " + alerts.Count + "건", string.Join("\n", alerts.Take(4).ToArray()) + (alerts.Count > 4 ? "\n외 " + (alerts.Count - 4) + "건 · 목록을 확인하세요" : ""));
        // The list is rebuilt every second so the countdowns stay current.
        RefreshList();
    }

    /// <summary>트레이 풍선 표시와 소리 재생</summary>
    void Alert(string title, string body)
    {
        // The balloon asks for 10 seconds. Sound plays only while the checkbox is checked.
        tray.ShowBalloonTip(10000, title, body, ToolTipIcon.Info);
        if (sound.Checked) PlaySound(false);
    }

    /// <summary>등록된 보스를 출현 시각순으로 표시</summary>
    void RefreshList()
    {
        // The scroll position and selection are saved before clearing, so the rebuild every second
        // neither jumps the view nor drops the selection. The selection is matched by Boss
        // reference.
        int oldTop = list.IsHandleCreated && list.TopItem != null ? list.TopItem.Index : 0;
        Boss oldSelected = list.SelectedItems.Count > 0 ? (Boss)list.SelectedItems[0].Tag : null;
        list.BeginUpdate();
        list.Items.Clear();
        // Rows are ordered by the stored Spawn, even though window bosses may show a different
        // start.
        IEnumerable<Boss> ordered = bosses.OrderBy(b => b.Spawn);
        foreach (Boss boss in ordered)
        {
            DateTime now = DateTime.Now;
            DateTime spawn = boss.Spawn;
            bool live = false;
            if (boss.WindowMinutes > 0)
            {
                // Searching from one window length plus one second before now finds the start of a
                // window that contains now. For a 60-minute window at 23:00 and now 23:20, the
                // search starts at 22:19:59 and returns 23:00 on a matching day. That is not after
                // now, and now is before 24:00, so the row is live.
                DateTime edge = Schedule.Next(boss.Days, boss.Hour, boss.Minute, now.AddMinutes(-boss.WindowMinutes).AddSeconds(-1));
                if (edge <= now && now < edge.AddMinutes(boss.WindowMinutes)) { spawn = edge; live = true; }
            }
            TimeSpan left = spawn - now;
            ListViewItem item = new ListViewItem(boss.Name);
            item.SubItems.Add(boss.WindowMinutes > 0 ? spawn.ToString("MM-dd HH:mm") + "~24:00" : boss.Spawn.ToString("yyyy-MM-dd HH:mm"));
            // The countdown uses whole total hours, so 26 h 5 min 3 s shows as "26:05:03".
            item.SubItems.Add(live ? "랜덤 출현 구간 진행 중" : left.TotalSeconds <= 0 ? "출현 시각 지남" : (int)left.TotalHours + ":" + left.Minutes.ToString("00") + ":" + left.Seconds.ToString("00"));
            item.SubItems.Add(boss.Before == 0 ? "정각" : boss.Before + "분 전");
            item.SubItems.Add(boss.WindowMinutes > 0 ? "랜덤 · 구간 시작 알림" : Schedule.Days(boss.Days) + " · " + (boss.Notified ? "알림 완료" : "대기"));
            item.ToolTipText = boss.Note ?? ""; item.Tag = boss;
            // The stripes alternate using the number of rows already added.
            item.BackColor = list.Items.Count % 2 == 0 ? Color.FromArgb(11, 20, 27) : Color.FromArgb(14, 25, 33);
            // A row turns amber within 5 minutes before its spawn. It turns grey once the spawn
            // has passed, unless its window is live.
            if (left.TotalSeconds > 0 && left.TotalMinutes <= 5) item.ForeColor = Color.FromArgb(255, 194, 114);
            if (left.TotalSeconds <= 0 && !live) item.ForeColor = Color.FromArgb(133, 151, 174);
            list.Items.Add(item); if (boss == oldSelected) item.Selected = true;
        }
        // The old top row is restored only if it still exists; the list may be shorter after a
        // deletion.
        if (list.IsHandleCreated && list.Items.Count > oldTop) list.TopItem = list.Items[oldTop];
        list.EndUpdate(); FitColumns();
    }

    /// <summary>보스 목록을 JSON으로 저장</summary>
    void Save()
    {
        // File.Create truncates any existing file, so the whole list is rewritten each time.
        // Failures go to the status label.
        try { Directory.CreateDirectory(Path.GetDirectoryName(file)); using (FileStream stream = File.Create(file)) new DataContractJsonSerializer(typeof(List<Boss>)).WriteObject(stream, bosses); }
        catch (Exception error) { status.Text = "저장 실패: " + error.Message; }
    }

    /// <summary>기존 목록이나 기본 보스를 읽음</summary>
    void LoadData()
    {
        // Without a data file, the bosses come from the embedded presets. Each one gets its next
        // spawn from now, and the list is saved at once so the next start reads the file.
        if (!File.Exists(file))
        {
            using (Stream presets = Assembly.GetExecutingAssembly().GetManifestResourceStream("BossTimer.Presets"))
            bosses = (List<Boss>)new DataContractJsonSerializer(typeof(List<Boss>)).ReadObject(presets);
            foreach (Boss boss in bosses) boss.Spawn = Schedule.Next(boss.Days, boss.Hour, boss.Minute, DateTime.Now);
            Save();
            return;
        }
        // Rethrowing ends construction before anything can write over the unreadable file. The
        // form is never shown, so its closing save never runs either.
        try { using (FileStream stream = File.OpenRead(file)) bosses = (List<Boss>)new DataContractJsonSerializer(typeof(List<Boss>)).ReadObject(stream); }
        catch (Exception error)
        { MessageBox.Show("저장 목록을 읽지 못했습니다. 기존 목록을 보존하고 종료합니다.\n" + error.Message); throw; }
    }

    /// <summary>이미 실행 중이면 새 창을 만들지 않음</summary>
    [STAThread]
    public static void Main()
    {
        // Visual styles and text rendering must be set before any window is created.
        Application.EnableVisualStyles(); Application.SetCompatibleTextRenderingDefault(false);
        // The Local\ prefix scopes the mutex to the current logon session.
        using (Mutex single = new Mutex(false, "Local\\BossTimerSpawnApp"))
        {
            // WaitOne(0) tests without waiting; false means another instance already holds the
            // mutex.
            if (!single.WaitOne(0, false))
            { MessageBox.Show("보스 타이머가 이미 실행 중입니다. 알림 영역의 아이콘을 확인하세요."); return; }
            // The mutex is released once Application.Run returns, that is, after the form has
            // really closed.
            try { Application.Run(new BossTimer()); } finally { single.ReleaseMutex(); }
        }
    }
}
