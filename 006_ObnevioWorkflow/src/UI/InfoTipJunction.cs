/*
 * Registers info tip resources with an InfoTipForm. It reflects over the static non-public
 * properties of InfoTips, skips any marked with EditorBrowsableAttribute, and adds each remaining
 * one as a tip whose id is the property name. Tip text comes from LoadInfoTipFromResources, passed
 * to the form as a delegate that looks the id up in the resource manager. The form also gets a
 * comparer that orders ids by the digits in them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;
using Obnevio.Workflow.Designer;

namespace Obnevio.Workflow.UI
{
    public static class InfoTipJunction
    {
        #region Public Methods

        /// <summary>
        /// Adds all infotips that are defined in this application to the given form.
        /// </summary>
        /// <param name="form"></param>
        public static void AddInfoTipsToForm(Obnevio.UI.InfoTipForm form)
        {
            try
            {
                form.TipComparer = new TipComparer();
                BindingFlags staticPrivatePropertyFilter = BindingFlags.Static | BindingFlags.NonPublic;
                // Only the properties found here that carry no EditorBrowsableAttribute become
                // tips.
                PropertyInfo[] infoTipProperties = typeof(InfoTips).GetProperties(staticPrivatePropertyFilter);
                foreach (PropertyInfo propertyInfo in infoTipProperties)
                {
                    // The inner try logs a failing property and moves on to the next; the outer
                    // try covers setting the comparer and the reflection call.
                    try
                    {
                        System.ComponentModel.EditorBrowsableAttribute editorAttribute = Obnevio.AttributeHelper.GetAttribute<System.ComponentModel.EditorBrowsableAttribute>(propertyInfo);
                        if (editorAttribute == null) // this infotip is designed to be browsable in the infotip utility
                        {
                            form.AddTip(
                                "",            // category empty for now
                                propertyInfo.Name, // property name is the infotip id
                                LoadInfoTipFromResources);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.DiagnosticException(ex);
                        // keep going
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DiagnosticException(ex);
            }
        }

        #endregion Public Methods

        #region Helper Functions

        private static string LoadInfoTipFromResources(string infoTipId)
        {
            // Looks the id up under the current UI culture; an id with no entry yields null.
            return Obnevio.Workflow.Designer.InfoTips.ResourceManager.GetString(infoTipId);
        }

        #endregion Helper Functions

        #region Inner classes

        private class TipComparer : IComparer<string>
        {
            Regex regex = new Regex(@"\d*");
            #region IComparer<string>

            public int Compare(string x, string y)
            {
                // Culture-sensitive string order is the fallback, kept when either id is null or
                // either digit string does not parse.
                int value = string.Compare(x, y);

                if (null != x && null != y)
                {
                    // When both digit strings parse they compare as numbers, e.g. 12 against 3
                    // puts 3 first, whereas string order puts "12" first.
                    string xStr = RegExUtility.ExtractAll(x, @"\d*");
                    string yStr = RegExUtility.ExtractAll(y, @"\d*");

                    int xInt, yInt;
                    // An empty digit string or a number too large for int fails TryParse and keeps
                    // string order; ids with equal numbers compare as equal.
                    if (int.TryParse(xStr, out xInt) && int.TryParse(yStr, out yInt))
                    {
                        value = xInt.CompareTo(yInt);
                    }
                }

                return value;
            }

            #endregion IComparer<string>
        }
        #endregion Inner classes
    }
}
