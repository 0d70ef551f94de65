using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Obnevio.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.UI
{
    // Every form and edit control of the library that lays itself out with ApplyResources opens
    // from its .resx, and no two visible controls that the .resx places side by side overlap.
    public class FormLayoutTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void EveryFormOpensFromItsResourcesWithNoSiblingsOverlapping()
        {
            // The forms are opened in a domain of their own: some subscribe to the designer's static
            // events or take its singletons, which the other tests of the run must not see.
            AppDomain domain = AppDomain.CreateDomain("Forms", null, AppDomain.CurrentDomain.SetupInformation);
            var run = (Opening)domain.CreateInstanceAndUnwrap(typeof(Opening).Assembly.FullName, typeof(Opening).FullName);
            run.OpenEveryForm();

            Assert.Empty(run.Missing);
            Assert.Empty(run.Unplaced);
            Assert.Empty(run.Overlaps);
            Assert.True(run.Opened > 150, run.Opened + " forms opened");
            // The controls the forms name are placed by their .resx, not left where they were made.
            Assert.True(run.PlacedByResources > run.Named * 4 / 5, run.PlacedByResources + " of " + run.Named + " controls placed by the resources");
        }

        // The e-mail editor puts the toolstrip and the body under the attachments once they show: the body
        // takes the room left above the OK row, the rows keep their labels beside them.
        [Fact]
        public void EmailEditorShowingAttachmentsKeepsItsBodyAboveTheOkRow()
        {
            using (var dialog = new Obnevio.Workflow.Activities.Email.UI.EmailEditorDialog(new Obnevio.ComponentModel.TypeDescriptorContext(null, null, null), null, new Obnevio.Workflow.Objects.DirectoryServices.TrusteeDirectory[0]))
            {
                dialog.ShowAttachments = true;
                Control body = dialog.Controls.Find("uxBody", true).First(), ok = dialog.Controls.Find("uxOK", true).First();
                Control attach = dialog.Controls.Find("uxAttach", true).First(), attachments = dialog.Controls.Find("uxAttachments", true).First();

                Assert.True(body.Bottom <= ok.Top, body.Bounds + " / " + ok.Bounds);
                Assert.True(body.Top >= attachments.Parent.Top + attachments.Bottom, body.Bounds + " / " + attachments.Bounds);
                Assert.Equal(attach.Top, attachments.Top);
            }
        }

        public class Opening : MarshalByRefObject
        {
            private static readonly string[] LayoutProperties = { "Location", "Size", "Dock", "Anchor", "TabIndex" };
            private readonly Dictionary<Type, HashSet<string>> laidOut = new Dictionary<Type, HashSet<string>>();
            private int named, placedByResources;
            private readonly List<string> overlaps = new List<string>(), missing = new List<string>(), unplaced = new List<string>();
            private int opened;

            public string[] Overlaps { get { return this.overlaps.ToArray(); } }

            public string[] Missing { get { return this.missing.ToArray(); } }

            public string[] Unplaced { get { return this.unplaced.ToArray(); } }

            public int Opened { get { return this.opened; } }

            public int Named { get { return this.named; } }

            public int PlacedByResources { get { return this.placedByResources; } }

            public void OpenEveryForm()
            {
                Assembly library = typeof(ControlUtil).Assembly;
                Type[] types;
                try { types = library.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type type in types.Where(t => typeof(Control).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
                    && library.GetManifestResourceInfo(t.FullName + ".resources") != null).OrderBy(t => t.FullName))
                {
                    Control control = Open(type, missing);
                    if (control == null)
                        continue;
                    opened++;
                    Form form = control as Form ?? new Form { ClientSize = control.Size };
                    if (form != control)
                        form.Controls.Add(control);
                    LayOut(form);
                    // A .resx that places none of the controls its form makes (and names) leaves them piled up
                    // where they were made, which no overlap between placed controls shows.
                    IEnumerable<Control> own = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => typeof(Control).IsAssignableFrom(f.FieldType)).Select(f => f.GetValue(control)).OfType<Control>();
                    if (!this.LaidOutNames(type).Any(n => n != "$this") && own.Any(c => !string.IsNullOrEmpty(c.Name) && !this.IsLaidOut(c)))
                        unplaced.Add(type.FullName);
                    FindOverlaps(type, form, overlaps);
                    List<Control> every = new List<Control>();
                    Collect(form, every);
                    try { form.Dispose(); }
                    catch (Exception) { every.ForEach(GC.SuppressFinalize); }
                }

            }

            // The constructor with the fewest parameters, given what it asks for where that can be made
            // without arguments; a form that needs the designer's or a server's context is left out,
            // one that misses a resource is reported.
            private static Control Open(Type type, List<string> missing)
            {
                ConstructorInfo ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null)
                    ?? type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).OrderBy(c => c.GetParameters().Length).FirstOrDefault();
                if (ctor == null)
                    return null;
                object instance = FormatterServices.GetUninitializedObject(type);
                try
                {
                    ctor.Invoke(instance, ctor.GetParameters().Select(p => Argument(p.ParameterType)).ToArray());
                    return (Control)instance;
                }
                catch (TargetInvocationException e)
                {
                    // A control whose constructor failed must not be finalized: its Dispose would run on half-made fields.
                    GC.SuppressFinalize(instance);
                    if (e.InnerException is MissingManifestResourceException)
                        missing.Add(type.FullName + ": " + e.InnerException.Message);
                    return null;
                }
            }

            private static object Argument(Type type)
            {
                if (type == typeof(string))
                    return string.Empty;
                if (type.IsValueType)
                    return Activator.CreateInstance(type);
                Type[] types;
                try { types = type.Assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                Type made = type.IsAbstract || type.IsInterface
                    ? types.Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !typeof(Control).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null).OrderBy(t => t.Name.Length).FirstOrDefault()
                    : type.GetConstructor(Type.EmptyTypes) != null ? type : null;
                try { return made == null ? null : Activator.CreateInstance(made); }
                catch (TargetInvocationException) { return null; }
            }

            private static void LayOut(Control control)
            {
                control.PerformLayout();
                foreach (Control child in control.Controls)
                    LayOut(child);
            }

            private static void Collect(Control control, List<Control> every)
            {
                every.Add(control);
                foreach (Control child in control.Controls)
                    Collect(child, every);
            }

            private void FindOverlaps(Type type, Control parent, List<string> overlaps)
            {
                List<Control> placed = parent.Controls.Cast<Control>().Where(c => ControlUtil.IsVisibleSet(c) && this.IsLaidOut(c) && c.Width > 0 && c.Height > 0).ToList();
                this.named += parent.Controls.Cast<Control>().Count(c => !string.IsNullOrEmpty(c.Name));
                this.placedByResources += parent.Controls.Cast<Control>().Count(this.IsLaidOut);
                for (int i = 0; i < placed.Count; i++)
                    for (int j = i + 1; j < placed.Count; j++)
                        if (placed[i].Bounds.IntersectsWith(placed[j].Bounds))
                            overlaps.Add(string.Format("{0}: {1} {2} / {3} {4}", type.Name, placed[i].Name, placed[i].Bounds, placed[j].Name, placed[j].Bounds));
                foreach (Control child in parent.Controls)
                    this.FindOverlaps(type, child, overlaps);
            }

            // Whether the .resx of a form holding the control (or of that form's base classes) places it.
            private bool IsLaidOut(Control control)
            {
                if (string.IsNullOrEmpty(control.Name))
                    return false;
                for (Control holder = control.Parent; holder != null; holder = holder.Parent)
                    for (Type type = holder.GetType(); type != null && type != typeof(Control); type = type.BaseType)
                        if (this.LaidOutNames(type).Contains(control.Name))
                            return true;
                return false;
            }

            private HashSet<string> LaidOutNames(Type type)
            {
                HashSet<string> names;
                if (this.laidOut.TryGetValue(type, out names))
                    return names;
                names = new HashSet<string>();
                if (type.Assembly.GetManifestResourceInfo(type.FullName + ".resources") != null)
                    foreach (DictionaryEntry entry in new ComponentResourceManager(type).GetResourceSet(CultureInfo.InvariantCulture, true, true))
                    {
                        string key = (string)entry.Key;
                        int dot = key.LastIndexOf('.');
                        if (dot > 0 && LayoutProperties.Contains(key.Substring(dot + 1)))
                            names.Add(key.Substring(0, dot));
                    }
                return this.laidOut[type] = names;
            }
        }
    }
}
