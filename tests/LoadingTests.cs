/*
 * Checks that the plugin assembly loads as Grasshopper discovers it. Every exported concrete
 * document object with a parameterless constructor is built, then counted and checked for inputs
 * and outputs, a category and a unique component GUID. A few named components must also carry a
 * 24-pixel icon.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Components.IO;
using JalviRex.HexByPanelSize;
using JalviRex.VelvaNex.Components;
using Xunit;

namespace JalviRex.Tests
{
    public class LoadingTests
    {
        [Fact]
        public void EveryComponentAndParameterLoadsAsGrasshopperFindsThem()
        {
            var info = new JalviRexInfo();
            Assert.Equal("JalviRex", info.Name);
            Assert.Equal(new Guid("5676572b-6b71-4a48-a392-efa56219611a"), info.Id);

            // Types that are abstract or lack a parameterless constructor are skipped, since
            // Activator.CreateInstance could not build them.
            var objects = typeof(JalviRexInfo).Assembly.GetExportedTypes()
                .Where(t => !t.IsAbstract && typeof(GH_DocumentObject).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (GH_DocumentObject)Activator.CreateInstance(t))
                .ToList();

            var components = objects.OfType<GH_Component>().ToList();
            // The counts are exact, so adding or removing a component or parameter class means
            // updating 29 or 10 here.
            Assert.Equal(29, components.Count);
            Assert.Equal(10, objects.OfType<GH_Param>().Count());
            Assert.All(components, c => Assert.True(c.Params.Input.Count > 0 && c.Params.Output.Count > 0, c.Name));
            Assert.All(objects, o => Assert.False(string.IsNullOrEmpty(o.Category), o.Name));
            // Distinct collapses shared GUIDs, so any two objects with the same GUID make the
            // counts differ.
            Assert.Equal(objects.Count, objects.Select(o => o.ComponentGuid).Distinct().Count());

            var withIcons = new GH_Component[]
            {
                new ConstructModuleComponent(), new ConstructPanelComponent(), new HexByPanelSizeComponent(),
                new HexPanel(), new ModulePairReaderByFileComponent(), new ModulePairReaderByJsonStringComponent()
            };
            Assert.All(withIcons, c => Assert.Equal(24, c.Icon_24x24.Width));
        }
    }
}
