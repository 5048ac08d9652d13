using System.Drawing;
using System.Xml;
using LordaVo.BitmapHelper.Controls;
using LordaVo.IO;

namespace LordaVo.BitmapHelper
{
    /// <summary>
    /// Base of every filter: name, settings panel, conversion and XML settings.
    /// </summary>
    public class BitmapFilter_Base
    {
        public string Name { get; set; }

        public bool ParallelSupport { get; set; }

        protected Control_Base m_SettingsControl;

        protected object lockThis1 = new object();

        /// <summary>
        /// The filter's settings panel, or null where the filter has none.
        /// </summary>
        public virtual Control_Base SettingsControl
        {
            get { return m_SettingsControl; }
        }

        /// <summary>
        /// Hands the bitmap back unchanged.
        /// </summary>
        public virtual Bitmap Convert(Bitmap bmp)
        {
            return bmp;
        }

        /// <summary>
        /// Ignores the parameter where a filter does not override this.
        /// </summary>
        public virtual Bitmap Convert(Bitmap bmp, object parameter)
        {
            return Convert(bmp);
        }

        public virtual void Save(MyXML xml)
        {
            xml.AddElement("Filter");
            xml.AddAttribute("Type", GetTypeString());
            xml.EndElement();
        }

        /// <summary>
        /// The base filter keeps no settings of its own.
        /// </summary>
        public virtual void Load(XmlNode node)
        {
        }

        public string GetTypeString()
        {
            return GetType().FullName;
        }
    }
}
