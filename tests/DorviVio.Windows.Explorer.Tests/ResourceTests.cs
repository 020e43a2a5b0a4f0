using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Timers;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The tables the activity, storage and watch items look up in the application's resources,
    /// from the dictionaries 001's App.xaml merges. Mono has no XAML loader for them, so each
    /// table is built from the XML as the loader would (an element is an object of its
    /// clr-namespace type, an attribute a property; colours are left out) and handed to the items.
    /// </summary>
    [Collection("Program")]
    public class ResourceTests
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] Tables = { "FileActivityActionIcons", "FileAcitivityActions", "FileActivityStatuses",
            "FileActivityTaskDescriptions", "FileActivitySyncActionDescriptions", "FileTypeIcons", "TrackChangesActions", "TrackChangesTypes" };

        public ResourceTests(ProgramHost host)
        {
        }

        [Fact]
        public void Every_activity_action_status_task_and_watch_gets_its_text_and_icon_from_the_app_resources()
        {
            var entries = AppDictionaries().SelectMany(d => d.Root.Elements()).Where(e => e.Attribute(X + "Key") != null)
                .ToLookup(e => e.Attribute(X + "Key").Value);
            var resources = Application.Current.Resources;
            var saved = Tables.ToDictionary(k => k, k => resources[k]);
            try
            {
                foreach (var key in Tables)
                    resources[key] = Build(entries[key].Last());   // the last merged wins

                foreach (FileActivityAction action in Enum.GetValues(typeof(FileActivityAction)))
                {
                    if (action == FileActivityAction.Custom)
                        continue;   // a custom action brings its own text and icon
                    var item = new FileActivityItem { Action = action };
                    Assert.NotEqual("Not defined!", item.ActionDescription);
                    Assert.NotEqual('\0', item.ActionIcon.Code);
                }
                foreach (FileActivityStatus status in Enum.GetValues(typeof(FileActivityStatus)))
                    Assert.NotEqual("Not defined!", new FileActivityItem { Status = status }.StatusDescription);

                // A custom item tied to a task reads the task's entry (a missing one throws).
                Assert.Equal("Restore from recycle bin", new RestoreRecycleBinItemsFileActivityItem { Action = FileActivityAction.Custom }.ActionDescription);

                // Every sync task listed resolves to a type that a sync item then describes (a
                // type listed twice would make every sync item throw).
                foreach (var d in (Array)resources["FileActivitySyncActionDescriptions"])
                {
                    var type = (Type)d.GetType().GetProperty("TaskType").GetValue(d);
                    Assert.Equal(d.GetType().GetProperty("Description").GetValue(d), new FileActivitySyncItem(type).ActionDescription);
                }

                // Files of an unknown kind get the icon of the entry without extensions.
                Assert.NotNull(FileItem.GetFileIcon("notes.unknown").Result);

                // A folder watch can show every action and kind.
                foreach (TrackChangesItemAction action in Enum.GetValues(typeof(TrackChangesItemAction)))
                    Assert.True(WatchesItemEx.sTrackChangesActionDescrFolder.ContainsKey(action));
                foreach (TrackChangesType type in Enum.GetValues(typeof(TrackChangesType)))
                    Assert.True(WatchesItemEx.sTrackChangesTypeDescrFile.ContainsKey(type));
            }
            finally
            {
                foreach (var key in Tables)
                    resources[key] = saved[key];
            }
        }

        // App.xaml and the dictionaries it merges (relative sources from src/, component ones from
        // src/ too, where the project links them from).
        private static IEnumerable<XDocument> AppDictionaries()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "DorviVio.sln")))
                dir = dir.Parent;
            var src = Path.Combine(dir.FullName, "DorviVio.Windows.Explorer", "src");
            var app = XDocument.Load(Path.Combine(src, "App.xaml"));
            yield return app;
            foreach (var merged in app.Descendants().Where(e => e.Name.LocalName == "ResourceDictionary" && e.Attribute("Source") != null))
            {
                var source = merged.Attribute("Source").Value;
                yield return XDocument.Load(Path.Combine(src, source.Contains(";component/") ? source.Substring(source.IndexOf(";component/") + 11) : source));
            }
        }

        private static object Build(XElement e)
        {
            if (e.Name == X + "Array")
            {
                var items = e.Elements().Select(Build).ToArray();
                var array = Array.CreateInstance(TypeOf(e, e.Attribute("Type").Value.Replace("{x:Type ", "").TrimEnd('}')), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (e.Name.LocalName == "String")
                return e.Value;
            var obj = Activator.CreateInstance(TypeOf(e, e.GetPrefixOfNamespace(e.Name.Namespace) + ":" + e.Name.LocalName), true);
            foreach (var a in e.Attributes().Where(a => a.Name.Namespace == XNamespace.None))
                Set(obj, a.Name.LocalName, a.Value, e);
            foreach (var p in e.Elements().Where(p => p.Name.LocalName.Contains(".")))
                obj.GetType().GetProperty(p.Name.LocalName.Split('.')[1]).SetValue(obj, Build(p.Elements().Single()));
            return obj;
        }

        // Enums, texts, flags, glyphs, {x:Type} and inline markup extensions ({vm:IconInfo Code=...}).
        private static void Set(object obj, string name, string value, XElement scope)
        {
            var property = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            object converted;
            if (value.StartsWith("{x:Type "))
                converted = TypeOf(scope, value.Substring(8).TrimEnd('}'));
            else if (value.StartsWith("{"))
            {
                var parts = value.Trim('{', '}').Split(new[] { ' ' }, 2);
                converted = Activator.CreateInstance(TypeOf(scope, parts[0]));
                foreach (var arg in parts[1].Split(',').Select(s => s.Trim().Split('=')))
                    Set(converted, arg[0], arg[1], scope);
            }
            else if (type.IsEnum)
                converted = Enum.Parse(type, value);
            else if (type == typeof(string) || type == typeof(bool) || type == typeof(char))
                converted = Convert.ChangeType(value, type);
            else
                return;
            property.SetValue(obj, converted);
        }

        private static Type TypeOf(XElement scope, string prefixed)
        {
            var parts = prefixed.Split(':');
            var clr = scope.GetNamespaceOfPrefix(parts[0]).NamespaceName.Substring("clr-namespace:".Length).Split(new[] { ";assembly=" }, StringSplitOptions.None);
            var assembly = clr.Length > 1 ? Assembly.Load(clr[1]) : typeof(App).Assembly;
            return assembly.GetType(clr[0] + "." + parts[1], true);
        }
    }
}
