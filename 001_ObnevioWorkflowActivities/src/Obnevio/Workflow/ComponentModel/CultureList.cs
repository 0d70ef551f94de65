using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>The culture names a workflow's tokens are also set under (localized token names), kept on the root activity.</summary>
    [Serializable]
    public class CultureList : List<string>
    {
        public static readonly DependencyProperty CultureListProperty = DependencyProperty.RegisterAttached("CultureList", typeof(CultureList), typeof(CultureList));
    }
}
