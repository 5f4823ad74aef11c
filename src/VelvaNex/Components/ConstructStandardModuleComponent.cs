/*
 * Grasshopper component that builds a StandardModule from a list of at least four StandardPanels.
 * It needs at least two distinct panels, then asks Utils.ChooseMatrixDistinctRowsCols for a matrix
 * of panel indices based on the panel seed. The top-left 2×2 block of that matrix gives four type
 * indices. Four rotations are drawn from a separate Random seeded with the rotation seed. The full
 * panel array, the indices, the rotations and the gap are passed to the StandardModule
 * constructor. Because the two seeds are separate, changing one seed leaves the result of the
 * other unchanged.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalviRex.VelvaNex.Components
{
    /// <summary>
    /// Компонент: создаёт StandardModule из 4 случайных StandardPanel без повторений по строкам и столбцам,
    /// при этом распределение строк/столбцов задаётся через seed, а углы поворота — через другой seed.
    /// </summary>
    public class ConstructStandardModuleComponent : GH_Component
    {
        public ConstructStandardModuleComponent()
            : base(
                "Construct Standard Module",
                "CStdModule",
                "Создаёт StandardModule из 4 случайных StandardPanel без повторений по строкам/столбцам и случайных поворотов",
                "VelvaNex",
                "Construct")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("StandardPanels", "SP", "Список StandardPanel (не менее 4)", GH_ParamAccess.list);
            pManager.AddIntegerParameter("PanelSeed", "PS", "Seed для выбора панелей", GH_ParamAccess.item);
            pManager.AddIntegerParameter("RotationSeed", "RS", "Seed для углов поворота", GH_ParamAccess.item);
            pManager.AddIntegerParameter("GapWidth", "G", "Ширина зазора (мм)", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("StandardModule", "SM", "Сконструированный StandardModule", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Читаем входы
            var inputPanels = new List<StandardPanel>();
            // Fewer than four items is an error even if they are all distinct, because four slots
            // are filled below.
            if (!DA.GetDataList(0, inputPanels) || inputPanels.Count < 4)
            {
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    "Требуется минимум 4 StandardPanel."
                );
                return;
            }

            int panelSeed = 0, rotSeed = 0, gap = 0;
            // The results of these reads are ignored, so if an input cannot be read its value
            // stays 0.
            DA.GetData(1, ref panelSeed);
            DA.GetData(2, ref rotSeed);
            DA.GetData(3, ref gap);

            // Проверяем, что типов как минимум 2, иначе невозможно роутировать без повторений
            int typeCount = inputPanels.Distinct().Count();
            if (typeCount < 2)
            {
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    "Нужно как минимум 2 различных StandardPanel для распределения."
                );
                return;
            }

            // Генерация распределения (индексы панелей) по seed
            int[,] dist = Utils.ChooseMatrixDistinctRowsCols(inputPanels.Count, panelSeed);
            // A null matrix means no arrangement was found for this seed, and no module is
            // produced.
            if (dist == null)
            {
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    "Не удалось подобрать допустимое распределение по заданному seed."
                );
                return;
            }

            // Собираем четыре выбранных индекса панелей
            int[] roll = new int[4]
            {
           dist[0,0], dist[0,1],
           dist[1,0], dist[1,1]
            };
            // The four indices are taken row by row ([0,0], [0,1], [1,0], [1,1]) and cast to
            // ushort. They index into inputPanels, which is passed whole to the constructor below.
            ushort[] types = roll.Select(i => (ushort)i).ToArray();

            // Генерация рандомных поворотов по другому seed: {0,90,180,270}
            var rnd = new Random(rotSeed);
            ushort[] rotations = new ushort[4];
            // Next(4) returns 0 to 3, so a draw of 2 gives 180. Every rotation is therefore one of
            // 0, 90, 180 or 270.
            for (int i = 0; i < 4; i++)
            {
                // 0..3 → умножаем на 90
                rotations[i] = (ushort)(rnd.Next(4) * 90);
            }

            // Конструируем StandardModule
            var module = new StandardModule(
                inputPanels.ToArray(),
                types,
                rotations,
                gap: (ushort)gap
            );

            // The output parameter is generic, so the StandardModule itself is set without a goo
            // wrapper.
            DA.SetData(0, module);
        }

        // ----------  Иконка и GUID  ----------
        protected override System.Drawing.Bitmap Icon => null;
        public override Guid ComponentGuid => new Guid("D25F7E12-8C4A-4F52-9A0E-3A5B7CB1F6E8");
    }
}
