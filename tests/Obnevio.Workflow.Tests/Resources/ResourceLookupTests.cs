/*
 * Checks that the library's resource lookups return text or images instead of null or a thrown
 * exception. One test reads known strings through generated properties and a key lookup. A second
 * scans every type of the library assembly and collects three kinds of failure: static string,
 * image or icon properties that come back null; text attributes whose text does not resolve; and
 * error codes without a message. It then asserts that nothing was collected. The third test
 * touches image resources and a form's resource set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Obnevio.ComponentModel;
using Xunit;

namespace Obnevio.Workflow.Tests.Resources
{
    // Every resource set of the library answers through the class the code reads it by, instead of
    // throwing MissingManifestResourceException.
    public class ResourceLookupTests
    {
        [Fact]
        public void StringSetsAnswerWithTheTextsTheirClassesShow()
        {
            Assert.Equal("Access Rights", CommonWorkflowStrings.AccessRights);
            Assert.Equal("Link Type Does Not Exist: {0}", WorkflowErrors.LinkTypeNotExist);
            Assert.Equal("Add Page", ObnevioResources.AccessRight_AddPage);
            Assert.Equal("Action", CommonWorkflowTokens.Action);
            Assert.StartsWith("The query returned more than 1000 entries.", ActivityWarnings.TooManyEntries);
            // Two parts' classes show two texts for this key; the one its callers can format is kept.
            Assert.Equal("{0} ({1})", Obnevio.Workflow.Resources.TokenFullNameFormat);
            // Unlike the lines above, this text is read by passing its key as a string rather than
            // through a generated property.
            Assert.Equal("Annotation \"[Id]\"", TokenNameSR.GetString("AnnotationToken"));
            Assert.Equal("manage_tips", Obnevio.Workflow.Designer.InfoTips.Tip1);
        }

        // Every text that the library reads by a key is there: each string, image and icon of its strongly
        // typed resource classes, each display name, description, category and instructions text that its
        // attributes look up, and the message of each repository error code.
        [Fact]
        public void EveryKeyTheLibraryReadsHasText()
        {
            Assembly library = typeof(CommonWorkflowStrings).Assembly;
            Type[] types;
            // GetTypes throws if any type fails to load, but the exception still carries the
            // loaded types, so those are scanned with the null slots dropped.
            try { types = library.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            // CategoryAttribute.Category falls back to the raw key when localization returns null,
            // which would hide a missing key. So the protected lookup method is fetched by
            // reflection and called directly.
            MethodInfo localizeCategory = typeof(CategoryAttribute).GetMethod("GetLocalizedString", BindingFlags.Instance | BindingFlags.NonPublic);
            Type[] texts = { typeof(DisplayNameAttribute), typeof(DescriptionAttribute), typeof(CategoryAttribute), typeof(InstructionsAttribute) };
            List<string> missing = new List<string>();
            foreach (Type type in types)
            {
                PropertyInfo manager = type.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                // Only a static property of exactly type ResourceManager marks a class as a
                // strongly typed resource class whose properties are scanned.
                if (manager != null && manager.PropertyType == typeof(ResourceManager))
                    foreach (PropertyInfo text in type.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if ((text.PropertyType == typeof(string) || typeof(Image).IsAssignableFrom(text.PropertyType) || text.PropertyType == typeof(Icon)) && text.GetValue(null) == null)
                            missing.Add(type.FullName + "." + text.Name);
                // DeclaredOnly keeps inherited members from being checked again for each derived
                // type. The type itself is appended so attributes on the class are checked too.
                foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly).Concat(new[] { type }))
                    foreach (CustomAttributeData data in member.GetCustomAttributesData())
                    {
                        // Attributes from other assemblies are skipped, even framework ones of the
                        // four kinds, because only the library's subclasses are in scope.
                        if (data.AttributeType.Assembly != library || !texts.Any(t => t.IsAssignableFrom(data.AttributeType)))
                            continue;
                        // The attribute is rebuilt from its recorded constructor arguments. String
                        // arguments are keys, and a Type argument names the resource class that
                        // the last key is read from.
                        object[] arguments = data.ConstructorArguments.Select(a => a.Value).ToArray();
                        string[] keys = arguments.OfType<string>().ToArray();
                        Type resources = arguments.OfType<Type>().FirstOrDefault();
                        object attribute = data.Constructor.Invoke(arguments);
                        // A text read from a given resource class falls back to a default, which hides a missing key.
                        if (resources != null ? new ResourceManager(resources).GetString(keys.Last()) == null
                            : attribute is CategoryAttribute ? localizeCategory.Invoke(attribute, new object[] { keys[0] }) == null
                            : attribute is DisplayNameAttribute ? ((DisplayNameAttribute)attribute).DisplayName == null
                            : attribute is DescriptionAttribute ? ((DescriptionAttribute)attribute).Description == null
                            : ((InstructionsAttribute)attribute).Instructions == null)
                            missing.Add(member.DeclaringType + "." + member.Name + ": " + data.AttributeType.Name + "(" + string.Join(", ", keys) + ")");
                    }
            }
            foreach (CrErrorEnum code in Enum.GetValues(typeof(CrErrorEnum)))
                if (string.IsNullOrEmpty(CrError.GetErrorString(code)))
                    missing.Add("CrError." + code);
            // Failures are gathered first so that one run reports every missing key at once rather
            // than stopping at the first.
            Assert.Empty(missing);
        }

        [Fact]
        public void ImagesAndFormsFindTheirPlaceholders()
        {
            Assert.NotNull(CommonWorkflowIcons.AdvancedOptions);
            Assert.NotNull(Obnevio.Workflow.Resources.Token);
            Assert.NotNull(Obnevio.Workflow.Designer.Resources.AboutImage);
            Assert.NotNull(Resource.WFserver);
            // A bare object has no properties to receive values, so this call only proves that the
            // form's resource set can be found and read.
            new ComponentResourceManager(typeof(Obnevio.Workflow.Designer.UI.CreateRulePrompt)).ApplyResources(new object(), "$this");
        }
    }
}
