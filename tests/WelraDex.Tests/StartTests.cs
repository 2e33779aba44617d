using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Xunit;

namespace WelraDex.Tests
{
    /// <summary>
    /// The add-in's start: App.OnStartup as Revit calls it, on the stand-in ribbon.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void OnStartup_GivesEveryCommandOneButton_AndKeepsTheApplicationOnceInitialized()
        {
            Assembly welraDex = typeof(App).Assembly;
            List<string> commands = LoadableTypes(welraDex).Where(IsCommand).Select(t => t.FullName).OrderBy(n => n).ToList();

            var application = new Application();
            var controlled = new ControlledApplication(application);
            var ui = new UIControlledApplication(controlled);
            UIApplication before = App.UIApplication;
            try
            {
                Assert.Equal(Result.Succeeded, new App().OnStartup(ui));

                List<PushButton> buttons = ui.RibbonTabNames.SelectMany(ui.GetRibbonPanels)
                    .SelectMany(p => p.GetItems()).Cast<PushButton>().ToList();
                // the same list, sorted: no command without a button, none with two, no button without a command
                Assert.Equal(commands, buttons.Select(b => b.ClassName).OrderBy(n => n));
                Assert.Equal(20, buttons.Count);
                Assert.All(buttons, b => Assert.Equal(welraDex.Location, b.AssemblyName));

                // Revit says it has started: the commands reach it through App.UIApplication (App.Units, GetRevitWindow)
                controlled.RaiseApplicationInitialized();
                Assert.Same(application, App.UIApplication.Application);
            }
            finally
            {
                typeof(App).GetProperty(nameof(App.UIApplication)).SetValue(null, before);
            }
        }

        // Under Mono the types built on WPF do not load (the commands do): they are no commands here.
        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static bool IsCommand(Type type)
        {
            try
            {
                return type.IsClass && !type.IsAbstract && typeof(IExternalCommand).IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }
}
