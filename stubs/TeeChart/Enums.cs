// Stand-in for the enumerations of an outside charting ActiveX control (the host the program
// reaches through AxTeeChart.AxTChart). Only the names the program and its stand-in need.
namespace TeeChart
{
    public enum ESeriesClass { scLine, scFastLine, scPoint, scShape, scArrow, scColorGrid }

    public enum EShapeStyle { chasRectangle, chasCircle, chasVertLine, chasHorizLine, chasLine }

    public enum EChartPenStyle { psSolid, psDash, psDot, psDashDot, psDashDotDot, psClear, psSmallDots }

    public enum EPenEndStyle { esRound, esSquare, esFlat }

    public enum EAxisLabelAlign { laDefault, laOpposite }

    /// <summary>On the bottom axis, talText shows the point labels of the first active series that has any.</summary>
    public enum EAxisLabelStyle { talAuto, talNone, talValue, talText }

    public enum ETitleAlignment { taLeftJustify, taRightJustify, taCenter }

    public enum EChartScroll { pmNone, pmHorizontal, pmVertical, pmBoth }

    public enum EMouseButton { mbLeft, mbRight, mbMiddle }
}
