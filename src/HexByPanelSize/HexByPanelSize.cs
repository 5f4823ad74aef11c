/*
 * Splits a rectangle into a grid of rectangular panels of a requested size and builds a Panel for
 * each cell. Column widths come from HorizontalDivideBySize and row heights from
 * VerticalDivideBySize. MassAdd turns those lengths into start positions. Each cell is built flat
 * in world XY and then moved onto the boundary's plane by one shared transform. Rows run in
 * parallel, and the finished rows are copied into Panels once all of them are done.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rhino.Geometry;

namespace JalviRex.HexByPanelSize
{
    public class HexByPanelSize
    {
        public List<List<Panel>> Panels { get; } = new List<List<Panel>>();

        public HexByPanelSize(Rectangle3d boundary, double panelWidth, double panelHeight, double horizontalStep, double minCut, double panelOffset, double offset, double gapBetweenCells, ImageCache image)
        {
            if (panelWidth <= 0 || panelHeight <= 0)
                throw new ArgumentException("Размеры панели должны быть положительными");

            // Rectangle3d is a struct, so only this local copy changes. Local coordinates now
            // start at corner 0, which is the frame the segment starts are measured in.
            boundary.RecenterPlane(boundary.Corner(0));
            Plane localPlane = boundary.Plane;
            // World XY is mapped onto the re-origined plane. Panels are laid out in world XY from
            // 0 and moved by this one transform, so they land on the boundary whatever its
            // orientation.
            Transform transform = Transform.PlaneToPlane(Plane.WorldXY, localPlane);

            var horizontalSegments = HorizontalDivideBySize(boundary.Width, panelWidth, panelOffset);
            var verticalSegments = VerticalDivideBySize(boundary.Height, panelHeight, panelOffset);

            // Cumulative sums give each segment's start; for segments 700, 700, 700 the starts are
            // 0, 700, 1400, 2100. Each start is moved back by panelOffset below, so the widened span
            // lines up with the boundary's edges.
            var verticalStarts = MassAdd(verticalSegments);
            var horizontalStarts = MassAdd(horizontalSegments);

            int rows = verticalSegments.Count;
            int cols = horizontalSegments.Count;

            //предварительный двумерный массив чтобы потоки не добавляли элементы в List
            Panel[][] panelsArray = new Panel[rows][];

            Parallel.For(0, rows, (i) =>
            {
                double vStart = verticalStarts[i] - panelOffset;
                // The interval runs from the segment start to start + segment - 2*panelOffset.
                // Example: panelHeight 1200 and panelOffset 10 give segments of 1220 starting at
                // 0, 1220, and so on, so panels cover 0–1200 and 1220–2420 with a 20 gap between
                // them. The total was also widened by 20, so the last panel ends at the boundary's
                // height.
                Interval vInterval = new Interval(vStart + panelOffset, (vStart - panelOffset) + verticalSegments[i]);
                Panel[] rowArray = new Panel[cols]; //обрабатываем строку панелей

                for (int j = 0; j < cols; j++)
                {
                    double hStart = horizontalStarts[j] - panelOffset;
                    Interval hInterval = new Interval(hStart + panelOffset, (hStart - panelOffset) + horizontalSegments[j]);

                    // fullBoundary spans the whole boundary so ParamIntervals can relate panel
                    // coordinates to the full area.
                    var fullBoundary = new Rectangle3d(Plane.WorldXY, boundary.Width, boundary.Height);
                    var panelBoundary = new Rectangle3d(Plane.WorldXY, hInterval, vInterval);
                    ParamIntervals intervals = new ParamIntervals(fullBoundary, panelBoundary);

                    Panel panel = new Panel(panelBoundary, intervals, horizontalStep, minCut, offset, gapBetweenCells, image);
                    panel.Transform(transform);
                    rowArray[j] = panel;
                }
                panelsArray[i] = rowArray;
            });

            //после завершения всех потоков, переносим все в List
            Panels = panelsArray.Select(row => row.ToList()).ToList();            
        }        

        /// <summary>
        /// Total and part both grow by 2*offset to match the shrinking of each panel. Leftover
        /// length is merged with one full part and split into two equal edge segments. Example with
        /// offset 0: total 2000 and part 600 give divideCount 3, ost 0.333 and sWidth 600·1.333/2 =
        /// 400, so the result is 400, 600, 600, 400. An exact fit yields only full parts, and a
        /// total under one part comes back as a single segment.
        /// </summary>
        private List<double> HorizontalDivideBySize(double total, double part, double offset)
        {
            double hOffset = offset * 2;
            part += hOffset;
            total += hOffset;

            int divideCount = (int)Math.Floor(total / part);
            List<double> result = new List<double>();

            if (divideCount < 1)
            {
                result.Add(total);
                return result;
            }

            double ost = total % part / part;
            int sCount = (int)Math.Ceiling(ost);

            double sWidth = part * (ost + sCount) / 2;
            if (sWidth != 0) result.Add(sWidth);

            result.AddRange(Enumerable.Repeat(part, divideCount - sCount));

            if (sWidth != 0) result.Add(sWidth);

            return result;
        }

        /// <summary>
        /// Full parts are added while more than two parts remain. The remainder goes at the far end
        /// only: as one segment if it fits in a part, otherwise as two equal halves. Example: total
        /// 3000 and part 1200 give 1200, 900, 900. A total of zero or less gives no segments and so
        /// no rows.
        /// </summary>
        private List<double> VerticalDivideBySize(double total, double part, double offset)
        {
            part += offset * 2;
            total += offset * 2;

            //-------Индексация------//
            List<double> segments = new List<double>();

            double iterator = 0;
            while (iterator < total)
            {
                double twoParts = part * 2;

                if (iterator + twoParts < total)
                {
                    segments.Add(part);
                    iterator += part;
                }
                else
                {
                    double remainder = total - iterator;

                    if (remainder <= part)
                    {
                        segments.Add(remainder);
                    }
                    else
                    {
                        segments.AddRange(Enumerable.Repeat(remainder / 2, 2));
                    }

                    iterator += remainder;
                }               
            }

            return segments;
        }

        /// <summary>
        /// Нарастатель массива
        /// </summary>
        /// <param name="list">
        /// Нарастатель массива
        /// </param>
        public List<double> MassAdd(List<double> list)
        {
            double sum = 0;
            List<double> result = new List<double>() { 0 };

            for (int i = 0; i < list.Count; i++)
            {
                sum += list[i];
                result.Add(sum);
            }
            return result;
        }
    }
}
