/*
 * Grasshopper component that assigns trim planes to the panels of a Module by column: panels on
 * the left get the first top and bottom pair, and panels on the right get the second. It works on
 * a duplicate of the module and only sets the planes, without calling any trimming method on the
 * panels.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace JalviRex.VelvaNex
{
    public class TrimPanelsInModuleComponent : GH_Component
    {
        public TrimPanelsInModuleComponent()
            : base("Trim Panels In Module", "TrimMod",
                   "Обрезает панели внутри модуля по 4 плоскостям (2 на каждую колонку).",
                   "VelvaNex", "Utils")
        { }

        public override Guid ComponentGuid
            => new Guid("D5B1F810-6C71-4A3D-9E33-7F6E1C7090F4");

        protected override Bitmap Icon => null!;

        protected override void RegisterInputParams(GH_InputParamManager p)
        {
            // The four plane inputs are not marked optional, unlike in TrimPanelComponentV2.
            p.AddParameter(new ModuleParam(), "Module", "M", "Входной модуль", GH_ParamAccess.item);
            p.AddPlaneParameter("T0", "T0", "TopTrim для левой колонки", GH_ParamAccess.item);
            p.AddPlaneParameter("B0", "B0", "BottomTrim для левой колонки", GH_ParamAccess.item);
            p.AddPlaneParameter("T1", "T1", "TopTrim для правой колонки", GH_ParamAccess.item);
            p.AddPlaneParameter("B1", "B1", "BottomTrim для правой колонки", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager p)
        {
            p.AddParameter(new ModuleParam(), "TrimmedModule", "M",
                           "Модуль с подрезанными панелями", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Module module = null;
            Plane top0 = Plane.Unset, bottom0 = Plane.Unset;
            Plane top1 = Plane.Unset, bottom1 = Plane.Unset;

            if (!DA.GetData(0, ref module) || module == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Модуль не задан.");
                return;
            }
            // All four planes are required; if any is missing, the solve ends with no message of
            // its own and no output.
            if (!DA.GetData(1, ref top0)) return;
            if (!DA.GetData(2, ref bottom0)) return;
            if (!DA.GetData(3, ref top1)) return;
            if (!DA.GetData(4, ref bottom1)) return;

            // Дубликат модуля
            Module trimmedModule = module.Duplicate();

            // Обновляем все панели в модуле
            foreach (var panel in trimmedModule.Panels)
            {
                // A panel's column comes from its Position: BottomLeft and TopLeft form the left
                // column, BottomRight and TopRight the right one. Any other position leaves that
                // panel's trim planes untouched.
                switch (panel.Position)
                {
                    case PnlPosition.BottomLeft:
                    case PnlPosition.TopLeft:
                        // левая колонка
                        panel.TopTrimPlane = top0;
                        // Both panels in a column get the same pair, so the bottom and top panels
                        // on the left are bounded by the identical T0 and B0.
                        panel.BottomTrimPlane = bottom0;
                        break;

                    case PnlPosition.BottomRight:
                    case PnlPosition.TopRight:
                        // правая колонка
                        panel.TopTrimPlane = top1;
                        panel.BottomTrimPlane = bottom1;
                        break;
                }
            }

            // Возвращаем результат
            DA.SetData(0, trimmedModule);
        }
    }
}
