/*
 * Custom-painted controls for the dark theme. RaisedButton draws a rounded gradient button that
 * lightens while the mouse is over it, and its static Round helper builds the rounded path the
 * form also uses for cards and frames. ThemeInput is a combo box whose text can be read and set as
 * a decimal. ThemeCheckBox paints a ring whose centre dot shows the checked state.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>버튼의 그림, 클릭, 키보드 포커스</summary>
public class RaisedButton : Button
{
    /// <summary>
    /// hot is set on mouse enter and cleared on leave; OnPaint uses it to pick lighter colours and
    /// a gold outline.
    /// </summary>
    bool hot;
    /// <summary>
    /// Tone is the top colour of the gradient when the mouse is not over the button; the bottom
    /// colour is a fixed dark shade.
    /// </summary>
    public Color Tone = Color.FromArgb(33, 46, 57);


    /// <summary>값을 그림</summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        // Width − 1 and Height − 1 keep the 1-px outline inside the control, so its right and
        // bottom edges are not clipped.
        using (GraphicsPath p = Round(new Rectangle(0, 0, Width - 1, Height - 1), 7))
        using (LinearGradientBrush b = new LinearGradientBrush(ClientRectangle, hot ? Color.FromArgb(67, 82, 95) : Tone, hot ? Color.FromArgb(36, 47, 58) : Color.FromArgb(14, 22, 29), 90f))
        {
            g.FillPath(b, p);
            using (Pen pen = new Pen(hot ? Color.FromArgb(255, 206, 122) : Color.FromArgb(103, 135, 166))) g.DrawPath(pen, p);
        }
        TextRenderer.DrawText(g, Text, Font,
            new Rectangle(0, 0, Width, Height), ForeColor,
            TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
    }

    /// <summary>마우스 위치 변경을 기록</summary>
    protected override void OnMouseEnter(EventArgs e) { hot = true; Invalidate(); base.OnMouseEnter(e); }
    /// <summary>마우스 위치 변경을 기록</summary>
    protected override void OnMouseLeave(EventArgs e) { hot = false; Invalidate(); base.OnMouseLeave(e); }

    /// <summary>사각형 모서리 경로</summary>
    public static GraphicsPath Round(Rectangle r, int radius)
    {
        GraphicsPath p = new GraphicsPath();
        // Each arc box is radius × radius, so the visible corner curve has half that radius. The
        // arcs run clockwise from the top left, and CloseFigure joins them with straight edges.
        p.AddArc(r.X, r.Y, radius, radius, 180, 90);
        p.AddArc(r.Right - radius, r.Y, radius, radius, 270, 90);
        p.AddArc(r.Right - radius, r.Bottom - radius, radius, radius, 0, 90);
        p.AddArc(r.X, r.Bottom - radius, radius, radius, 90, 90);
        p.CloseFigure();
        return p;
    }
}

/// <summary>직접 입력과 목록 선택을 함께 쓰는 입력 칸</summary>
public class ThemeInput : ComboBox
{
    /// <summary>입력 최댓값</summary>
    public decimal Maximum { get; set; }

    /// <summary>숫자 값과 입력 글자를 맞춤</summary>
    public decimal Value
    {
        // Any text that does not parse as a decimal reads as 0.
        get { decimal value; return decimal.TryParse(Text, out value) ? value : 0; }
        set { Text = value.ToString(); }
    }
}

/// <summary>소리 사용 여부를 고리 안의 점으로 표시</summary>
public class ThemeCheckBox : CheckBox
{
    /// <summary>토글 스위치를 그림</summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        // The track is a fixed 24×14 px shape, 7 px from the top, and the label text starts at x
        // 37.
        Rectangle r = new Rectangle(0, 7, 24, 14);
        using (GraphicsPath p = RaisedButton.Round(r, 8))
        using (LinearGradientBrush b = new LinearGradientBrush(r, Color.FromArgb(14, 23, 31), Color.FromArgb(70, 85, 100), 33f))
        using (Pen outer = new Pen(Color.FromArgb(255, 207, 122), 1.5f)) { g.FillPath(b, p); g.DrawPath(outer, p); }
        // A dot inside the ring shows that Checked is true.
        using (Pen inner = new Pen(Color.FromArgb(255, 206, 122), 2.2f)) g.DrawEllipse(inner, 6, 10, 8, 8);
        if (Checked) using (SolidBrush dot = new SolidBrush(Color.FromArgb(255, 206, 122))) g.FillEllipse(dot, 8, 12, 4, 4);
        TextRenderer.DrawText(g, Text, Font, new Rectangle(37, 0, Width - 37, Height), ForeColor,
            TextFormatFlags.LeftAndRightPadding | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
    }
}
