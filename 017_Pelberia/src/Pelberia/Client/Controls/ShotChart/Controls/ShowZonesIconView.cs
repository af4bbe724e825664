/*
 * Draws a fixed vector icon near the top-left of its layout area, gray normally and in the theme
 * foreground color while hovered. The constructor parses the SVG path data once and enlarges it by
 * 1.5, and the resulting path bounds drive both layout and the draw check. Layout either takes
 * ExplicitLayoutBounds as given or builds an icon-sized box offset by 10 from the available area's
 * top-left and clips it to that area. RenderSelf then skips drawing whenever the resulting frame
 * is smaller than the icon.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.ShotChart.Controls;

public class ShowZonesIconView : ShotChartThemeView
{
    private readonly SKPath _showZonesIcon;

    public bool IsHovered { get; set; }

    /// <summary>
    /// Reports the icon size after the 1.5 scale, since the constructor transforms the path in
    /// place.
    /// </summary>
    public SKSize IconSize => _showZonesIcon.Bounds.Size;

    /// <summary>
    /// When set, Layout uses this rectangle unchanged and ignores both the available area and the
    /// icon size.
    /// </summary>
    internal SKRect? ExplicitLayoutBounds { get; set; }

    public ShowZonesIconView()
    {
        _showZonesIcon = SKPath.ParseSvgPathData("M 7.7040088,15.093595 C 6.0067277,14.438047 4.4431626,13.490511 2.7983235,12.719419 1.9221137,12.285802 1.0403211,11.85869 0.20679453,11.345793 -0.42589467,10.516468 0.61055324,9.7098684 1.3809178,9.5874485 1.7976329,8.9736439 0.44236961,9.1606507 0.29617472,8.6031114 -0.4703355,7.801405 0.51085592,6.9953192 1.2963273,6.8350091 1.9185029,6.2677417 0.36591852,6.274728 0.21328442,5.7470553 -0.46201587,4.9211446 0.62333282,4.3717534 1.2508771,4.0682838 3.3335936,2.9449678 5.4743623,1.9336141 7.6148941,0.92640145 8.6168997,0.7042348 9.4327099,1.4928016 10.309721,1.8318897 c 1.807053,0.8927169 3.611313,1.7917418 5.39296,2.7344121 0.745854,0.6861712 -0.131632,1.7323574 -0.948378,1.773625 -0.764118,0.6148069 0.830619,0.5762361 1.009637,1.1102733 0.695652,0.7865678 -0.293383,1.5605017 -1.044115,1.6954072 -0.622789,0.6245807 1.001527,0.611966 1.154539,1.1924947 0.430593,0.792325 -0.479551,1.393349 -1.14,1.606597 -2.124529,1.04065 -4.197066,2.200724 -6.3776082,3.128234 -0.2147875,0.03918 -0.4360037,0.05208 -0.652747,0.02066 z M 15.253814,10.873037 C 15.027831,10.352842 14.344422,10.298265 13.896902,9.9969399 13.555889,9.6826176 13.210457,9.9136343 12.867301,10.108501 11.391915,10.841323 9.9347753,11.612421 8.4325183,12.289876 7.4187556,12.522759 6.5796292,11.758351 5.6981551,11.393108 4.6318047,10.861114 3.5654542,10.329121 2.4991038,9.7971275 1.9212775,10.08871 1.3434513,10.380292 0.765625,10.671875 c 0.3501671,0.686568 1.2742481,0.684621 1.841306,1.131446 1.7019244,0.852018 3.4028141,1.706182 5.1118195,2.543948 0.8049238,0.120192 1.4409115,-0.503286 2.147712,-0.778705 1.7957835,-0.898509 3.5915675,-1.797018 5.3873515,-2.695527 z M 15.234375,8.109375 C 15.062169,7.561496 14.337888,7.5223499 13.896863,7.2156898 13.556055,6.9011482 13.213014,7.133396 12.870664,7.328671 11.369158,8.0611859 9.8899902,8.8544012 8.3634871,9.5266087 7.3421757,9.6976144 6.5266374,8.9176538 5.6325363,8.5746616 4.591373,8.0590342 3.5522228,7.5393571 2.5118075,7.0222247 1.9297467,7.3123663 1.3476858,7.602508 0.765625,7.8926496 c 0.3565474,0.6976053 1.2890349,0.6995696 1.86543,1.151596 1.7070674,0.8590733 3.4105063,1.7258394 5.13457,2.5505484 0.8038684,0.04915 1.442943,-0.532261 2.1524839,-0.821989 1.7720891,-0.8878098 3.5441771,-1.7756199 5.3162661,-2.66343 z m 0,-2.78125 C 14.884931,4.6419352 13.962051,4.6423361 13.395517,4.1959361 11.695972,3.3444296 9.9964243,2.4929286 8.296875,1.6414304 7.4904635,1.5417282 6.8413524,2.1358739 6.1338675,2.4276523 4.3379738,3.3274224 2.5420802,4.2271925 0.74618647,5.1269626 1.1510763,5.7886916 2.0420192,5.8223079 2.6309895,6.2628819 4.3378113,7.1220903 6.040623,7.9898195 7.7656245,8.8122403 8.5693366,8.8641947 9.2096653,8.282162 9.9191608,7.9914105 11.690899,7.1036486 13.462637,6.2158868 15.234375,5.328125 Z");
        // Scaling happens once here, so every later use of the path bounds already includes the
        // enlargement.
        _showZonesIcon.Transform(SKMatrix.CreateScale(1.5f, 1.5f));
    }

    public override void Layout(SKRect available)
    {
        if (ExplicitLayoutBounds is { } explicitLayoutBounds)
        {
            base.Layout(explicitLayoutBounds);
            return;
        }

        // With available starting at (5, 5), the box runs from (15, 15) to 15 plus the icon width
        // and 15 plus the icon height.
        var shrunkRect = new SKRect(
            available.Left + 10f,
            available.Top + 10f,
            available.Left + 10f + _showZonesIcon.Bounds.Width,
            available.Top + 10f + _showZonesIcon.Bounds.Height);

        // Intersecting keeps the frame inside the available area, so a box clipped this way can
        // end up smaller than the icon.
        available.Intersect(shrunkRect);

        base.Layout(available);
    }

    protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
    {
        if (canvas.QuickReject(AbsoluteFrame))
        {
            return;
        }

        // The 0.1 tolerance absorbs float rounding, while a frame truly narrower or shorter than
        // the icon draws nothing rather than a cut-off icon.
        if ((AbsoluteFrame.Width - _showZonesIcon.Bounds.Width) < -0.1f ||
            (AbsoluteFrame.Height - _showZonesIcon.Bounds.Height) < -0.1f)
        {
            return;
        }

        canvas.Save();
        try
        {
            // Path coordinates are relative to the origin, so moving the origin to the frame's
            // top-left places the icon inside the frame.
            canvas.Translate(AbsoluteFrame.Left, AbsoluteFrame.Top);
            using var paint = new SKPaint
            {
                Color = IsHovered ? ShotChartTheme.DefaultForegroundColor : SKColors.Gray,
                Style = SKPaintStyle.Fill,
                IsAntialias = true,
            };
            canvas.DrawPath(_showZonesIcon, paint);
        }
        finally
        {
            canvas.Restore();
        }
    }
}
