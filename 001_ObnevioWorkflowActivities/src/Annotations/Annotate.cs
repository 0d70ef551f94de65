/*
 * Provides colour helpers for annotations and the runtime activity that deletes an annotation.
 * ColorHelper turns a colour into a display name, returns the fill and border palettes, and
 * compares colours by their ARGB channels. DeleteAnnotationActivity keeps the target annotation in
 * a workflow dependency property. When the task runs, it copies that annotation's entry id, page
 * number and id, together with the profile from the execution context, into delete task options.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Annotations.Runtime;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.Annotations
{
    public static class ColorHelper
    {
        #region Color handling

        /// <summary>
        /// Only the Transparent test uses Color equality; every later test compares R, G and B
        /// alone and ignores alpha. For example, FromArgb(255, 128, 0) gives Color_Orange.
        /// (0,128,255) and (0,0,255) both give Color_Blue, and (0,255,0) and (0,128,0) both give
        /// Color_Green. A colour that matches no test returns its name when it is a named colour.
        /// Otherwise it is formatted through Resources.CustomColor with its R, G and B values, for
        /// example 10, 20 and 30.
        /// </summary>
        public static string GetColorName(System.Drawing.Color color)
        {
            if (color == System.Drawing.Color.Transparent)
                return CommonWorkflowStrings.Color_None;
            else if (color.R == 255 && color.G == 255 && color.B == 0)
                return CommonWorkflowStrings.Color_Yellow;
            else if (color.R == 255 && color.G == 0 && color.B == 0)
                return CommonWorkflowStrings.Color_Red;
            else if (color.R == 255 && color.G == 128 && color.B == 255)
                return CommonWorkflowStrings.Color_Pink;
            else if (color.R == 255 && color.G == 128 && color.B == 0)
                return CommonWorkflowStrings.Color_Orange;
            else if (color.R == 128 && color.G == 255 && color.B == 255)
                return CommonWorkflowStrings.Color_Cyan;
            else if (color.R == 128 && color.G == 64 && color.B == 255)
                return CommonWorkflowStrings.Color_Purple;
            else if (color.R == 0 && color.G == 128 && color.B == 255)
                return CommonWorkflowStrings.Color_Blue;
	   		else if (color.R == 0 && color.G == 0 && color.B == 255)
               return CommonWorkflowStrings.Color_Blue;
            else if (color.R == 0 && color.G == 255 && color.B == 0)
                return CommonWorkflowStrings.Color_Green;
	   		else if (color.R == 0 && color.G == 128 && color.B == 0)
               return CommonWorkflowStrings.Color_Green;
	   		else if (color.R == 0 && color.G == 0 && color.B == 0)
               return CommonWorkflowStrings.Color_Black;
	   		else if (color.B == 211 && color.G == 211 && color.R == 211)
               return CommonWorkflowStrings.Color_LightGray;
	   		else if (color.B == 255 && color.G == 255 && color.R == 255)
               return CommonWorkflowStrings.Color_White;
            else if (color.IsNamedColor)
                return color.Name;
            else
                return string.Format(
                    Resources.CustomColor,
                    color.R, color.G, color.B);
        }

        /// <summary>
        /// Get the default colors supported for highlights and textbox annotations.
        /// </summary>
        /// <param name="includeTransparent">True if transparent should be included in the list of colors returned.</param>
        /// <returns>List of default colors for highlights and textbox annotations.</returns>
        public static List<System.Drawing.Color> GetDefaultColors(bool includeTransparent = false)
        {
            // When includeTransparent is true, Transparent is added first and sits at index 0,
            // giving nine colours instead of eight.
            List<System.Drawing.Color> colors = new List<System.Drawing.Color>();

            if (includeTransparent)
                colors.Add(System.Drawing.Color.Transparent);

            // Each RGB value here matches a test in GetColorName, so every palette entry gets a
            // localized name rather than the custom-colour format.
            colors.Add(System.Drawing.Color.FromArgb(255, 255, 0)); // yellow
            colors.Add(System.Drawing.Color.FromArgb(255, 128, 0)); // orange
            colors.Add(System.Drawing.Color.FromArgb(255, 128, 255)); // pink
            colors.Add(System.Drawing.Color.FromArgb(255, 0, 0)); // red
            colors.Add(System.Drawing.Color.FromArgb(0, 255, 0)); // green
            colors.Add(System.Drawing.Color.FromArgb(128, 255, 255)); // cyan
            colors.Add(System.Drawing.Color.FromArgb(0, 128, 255)); // blue
            colors.Add(System.Drawing.Color.FromArgb(128, 64, 255)); // purple

            return colors;
        }

        /// <summary>
        /// Get the colors supported for textbox annotation borders.
        /// </summary>
        /// <returns>List of border colors for textbox annotations.</returns>
        public static List<System.Drawing.Color> GetBorderColors()
        {
            List<System.Drawing.Color> colors = new List<System.Drawing.Color>();

            // Each of these six named colours also matches a test in GetColorName. For example,
            // LightGray has R, G and B all at 211 and gives Color_LightGray.
            colors.Add(System.Drawing.Color.Black);
            colors.Add(System.Drawing.Color.Red);
            colors.Add(System.Drawing.Color.Green);
            colors.Add(System.Drawing.Color.Blue);
            colors.Add(System.Drawing.Color.Yellow);
            colors.Add(System.Drawing.Color.LightGray);
                        
            return colors;
        }


        /// <summary>
        /// Indicate whether one color is the same as another.
        /// </summary>
        /// <remarks>System.Drawing.Color is not obvious when doing direct comparisons.  We created this to make sure
        /// that we are using the same type of comparison consistently when checking if one color equals another.
        /// </remarks>
        public static bool SameColor(System.Drawing.Color color1, System.Drawing.Color color2)
        {
            // Compares only the four channels, unlike Color equality, which also compares named
            // state. So Color.Red and FromArgb(255, 0, 0) count as the same here.
            return (color1.A == color2.A && color1.R == color2.R && color1.G == color2.G &&
                color1.B == color2.B);
        }

        #endregion
    }



    /// <summary>
    /// Deletes an annotation.
    /// </summary>
    public sealed class DeleteAnnotationActivity : ProfileTaskObnevioActivityBase
    {
        /// <summary>
        /// The registered dependency property backs Annotation, whose accessors go through GetValue
        /// and SetValue.
        /// </summary>
        public static string AnnotationPropertyName = "Annotation";
        public static System.Workflow.ComponentModel.DependencyProperty AnnotationProperty =
            System.Workflow.ComponentModel.DependencyProperty.Register(
                AnnotationPropertyName,
                typeof(AnnotationInformation),
                typeof(DeleteAnnotationActivity));

        public AnnotationInformation Annotation
        {
            get { return (AnnotationInformation)GetValue(AnnotationProperty); }
            set { SetValue(AnnotationProperty, value); }
        }

        /// <summary>
        /// Returns null when no annotation is set; otherwise the options identify the annotation by
        /// entry, page and id.
        /// </summary>
        protected override IObnevioTaskOptions GetTaskOptions(
            System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            AnnotationInformation annotation = Annotation;

            if (annotation != null)
            {
                DeleteAnnotationTaskOptions deleteOptions = new DeleteAnnotationTaskOptions();

                // The profile comes from the execution context, not from the annotation.
                deleteOptions.Profile = GetProfile(context);

                deleteOptions.EntryId = annotation.EntryId;
                deleteOptions.PageNumber = annotation.PageNumber;
                deleteOptions.AnnotationId = annotation.Id;

                return deleteOptions;
            }
            else
            {
                return null;
            }
        }

        protected override bool OnBeforeExecuteTask(
            IObnevioTaskOptions options)
        {
            // Did the validator do it's job?
            if (Annotation == null)
                return false;

            return true;
        }
    }
}
