using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>
    /// The base of every screen: a host creates the screen, hands it the shared parameters through
    /// SetUp and shows it.
    /// </summary>
    public class DocumentBase : UserControl
    {
        public virtual void SetUp(Dictionary<string, Object> dicParamater)
        {
        }
    }
}
