/*
 * Paints a fixed-layout dark sidebar panel with hard-coded pixel positions: a gradient-filled
 * letter, two title lines, an emblem shown only on tall panels, and a footer caption.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public class SuiteSidebar : Panel {
    /// <summary>
    /// Double buffering avoids flicker, since OnPaint redraws every element on each repaint.
    /// </summary>
    public SuiteSidebar() { DoubleBuffered=true; BackColor=Color.FromArgb(12,15,21); }
    protected override void OnPaint(PaintEventArgs e) {
        base.OnPaint(e); Graphics g=e.Graphics; g.SmoothingMode=SmoothingMode.AntiAlias;
        // The separator sits at Width-1 so it stays inside the client area on the right edge.
        using(Pen p=new Pen(Color.FromArgb(114,84,42))) g.DrawLine(p,Width-1,0,Width-1,Height);
        // The gradient rectangle spans the full width from y 15 to 120 at 65 degrees, so the
        // letter's colouring is fixed to the panel, not to the glyph.
        using(Font f=new Font("Arial",66,FontStyle.Bold|FontStyle.Italic)) using(LinearGradientBrush b=new LinearGradientBrush(new Rectangle(0,15,Width,105),Color.FromArgb(255,226,161),Color.FromArgb(157,91,22),65f)) g.DrawString("B",f,b,48,25);
        using(Font f=new Font("Arial",16,FontStyle.Bold|FontStyle.Italic)) using(SolidBrush b=new SolidBrush(Color.FromArgb(244,238,226))) g.DrawString("VALNOLIO TOOL",f,b,12,133);
        using(Font f=new Font("맑은 고딕",9)) using(SolidBrush b=new SolidBrush(Color.FromArgb(186,173,148))) g.DrawString("보스타이머",f,b,51,167);
        // The emblem needs more than 620 px of height. It is centred horizontally, 145 px above
        // the bottom; at Height 700, cy is 555.
        if(Height>620){float cx=Width/2f,cy=Height-145;
            using(Pen p=new Pen(Color.FromArgb(166,112,43),1f)) g.DrawEllipse(p,cx-49,cy-49,98,98);
            // The points alternate between long tips (70 up and down, 52 sideways) and inner
            // corners offset by 11, forming a four-pointed star.
            PointF[] pts={new PointF(cx,cy-70),new PointF(cx+11,cy-11),new PointF(cx+52,cy),new PointF(cx+11,cy+11),new PointF(cx,cy+70),new PointF(cx-11,cy+11),new PointF(cx-52,cy),new PointF(cx-11,cy-11)};
            using(LinearGradientBrush b=new LinearGradientBrush(new RectangleF(cx-52,cy-70,104,140),Color.FromArgb(252,210,127),Color.FromArgb(121,75,21),80f)) g.FillPolygon(b,pts);
            // The vertical line runs from 110 above the centre to 25 above the bottom; at Height
            // 700 that is y 445 to 675.
            using(Pen p=new Pen(Color.FromArgb(230,173,77),1f)) g.DrawLine(p,cx,cy-110,cx,Height-25);}
        // The footer is drawn at every height, anchored 24 px above the bottom.
        using(Font f=new Font("Arial",7)) using(SolidBrush b=new SolidBrush(Color.FromArgb(147,124,85))) g.DrawString("DARK GOLD EDITION",f,b,17,Height-24);
    }
}
