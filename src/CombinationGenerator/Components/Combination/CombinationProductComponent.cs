/*
 * Combines several groups of combinations into one list by taking the Cartesian product across the
 * groups, where each branch of the input tree is one group. Each result joins the pairs of one
 * combination from every group, in branch order. Before building, groups are checked pairwise for
 * shared module names, judged from the first combination of each group. Any overlap or any item
 * that is not a combination stops the solve with an error and no output. The full product is built
 * before its size is compared with WarningThreshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using JalviRex.CombinationGenerator.Domain;
using JalviRex.CombinationGenerator.Goo;

namespace JalviRex.CombinationGenerator.Components.Combination
{
    public class CombinationProductComponent : GH_Component
    {
        /// <summary>
        /// When the result count exceeds this value a warning is added, but the combinations are
        /// still output.
        /// </summary>
        private const int WarningThreshold = 100000;

        public CombinationProductComponent()
          : base(
                "Combination Product",
                "CombProd",
                "Cartesian product of multiple groups of combinations",
                "JalviRex",
                "DataTools"
            )
        { }

        public override Guid ComponentGuid =>
            new Guid("A1234567-89AB-CDEF-0123-456789ABCDEF");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(
                new Param_Combination(),
                "Groups",
                "G",
                "Tree of Combination lists; каждая ветвь — одна группа",
                GH_ParamAccess.tree
            );
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(
                new Param_Combination(),
                "Combinations",
                "CMB",
                "Все комбинации: декартово произведение групп",
                GH_ParamAccess.list
            );
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<CombinationGoo> tree;
            DA.GetDataTree(0, out tree);

            var groupsList = new List<List<Domain.Combination>>();
            foreach (var path in tree.Paths)
            {
                var branch = tree.get_Branch(path);
                // Null or empty branches are skipped rather than kept as groups; an empty group
                // would reduce the whole product to zero results.
                if (branch == null || branch.Count == 0)
                    continue;

                var group = new List<Domain.Combination>();
                foreach (var item in branch)
                {
                    // The pattern test also rejects null items and goos whose Value is null.
                    if (item is CombinationGoo gooItem && gooItem.Value != null)
                        group.Add(gooItem.Value);
                    else
                    {
                        AddRuntimeMessage(
                            GH_RuntimeMessageLevel.Error,
                            $"Ветка {path} содержит не-CombinationGoo.");
                        return;
                    }
                }
                groupsList.Add(group);
            }

            // With no usable branches the output is an empty list; going on would instead yield
            // one combination with no pairs.
            if (groupsList.Count == 0)
            {
                DA.SetDataList(0, new List<Domain.Combination>());
                return;
            }

            // проверка на дубликаты модулей между группами
            var groupModuleSets = groupsList
                .Select(g => new HashSet<string>(
                    g[0].Pairs.Select(p => p.ModuleName),
                    StringComparer.OrdinalIgnoreCase))
                .ToList();

            // Groups are non-empty here, so g[0] exists, and its module names stand for the whole
            // group. Each pair of groups is compared once (j > i), and groups are numbered from 1,
            // so an overlap between the first and third groups reports #1 and #3.
            for (int i = 0; i < groupModuleSets.Count; i++)
            {
                for (int j = i + 1; j < groupModuleSets.Count; j++)
                {
                    var common = groupModuleSets[i]
                                 .Intersect(groupModuleSets[j], StringComparer.OrdinalIgnoreCase)
                                 .ToList();
                    if (common.Count > 0)
                    {
                        AddRuntimeMessage(
                            GH_RuntimeMessageLevel.Error,
                            $"Модули {string.Join(", ", common)} встречаются в группах #{i + 1} и #{j + 1}."
                        );
                        return;
                    }
                }
            }

            // декартово произведение
            var cartesian = new List<List<ModOptPair>> { new List<ModOptPair>() };
            // Example: groups of 2 and 3 combinations yield 2 × 3 = 6 results, each holding the
            // first group's pairs followed by the second group's pairs.
            foreach (var group in groupsList)
            {
                var next = new List<List<ModOptPair>>();
                foreach (var partial in cartesian)
                {
                    foreach (var comb in group)
                    {
                        // объединяем уже отобранные пары и пары из комбинации
                        var newPairs = new List<ModOptPair>(partial);
                        // The partial is copied before AddRange, so each result stays separate
                        // from the others built on the same prefix.
                        newPairs.AddRange(comb.Pairs);
                        next.Add(newPairs);
                    }
                }
                cartesian = next;
            }

            // упаковка
            var allCombos = cartesian
                .Select(p => new Domain.Combination(p))
                .ToList();

            if (allCombos.Count > WarningThreshold)
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Warning,
                    $"Сгенерировано {allCombos.Count} комбинаций (> {WarningThreshold})."
                );

            DA.SetDataList(0, allCombos);
        }
    }
}
