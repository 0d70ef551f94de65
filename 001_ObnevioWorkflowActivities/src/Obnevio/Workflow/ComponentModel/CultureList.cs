using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The culture names, attached to the workflow's root, under whose localized names the steps set
    /// their tokens too (beside the invariant name).
    /// </summary>
    public class CultureList : List<string>
    {
        public static readonly DependencyProperty CultureListProperty = DependencyProperty.RegisterAttached("CultureList", typeof(CultureList), typeof(CultureList));
    }
}
