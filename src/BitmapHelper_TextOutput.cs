/*
 * Bundles a text, its position, its font and an optional background, and draws or persists them
 * together. Save writes three sibling elements, TextOutput, Background and Font, at the current
 * XML level. Load takes their parent node and finds each element among its children by name, so
 * the element names in Save and Load must stay in step.
 */
using System;
using System.Drawing;

using LordaVo.IO;

namespace LordaVo.BitmapHelper
{
	/// <summary>
	/// Hält einen TextOutput.
	/// </summary>
	public class BitmapHelper_TextOutput
	{
		/// <summary>
		/// Der verwendete Font.
		/// </summary>
		public BitmapHelper_Font TheFont=new BitmapHelper_Font();
		
		/// <summary>
		/// Der darzustellende Background.
		/// </summary>
		public BitmapHelper_TextBackground TheBackground=new BitmapHelper_TextBackground();
		
		/// <summary>
		/// Der Text.
		/// </summary>
		public string TheText=string.Empty;
		
		/// <summary>
		/// Die Position.
		/// </summary>
		public PointF ThePos=new PointF(0,0);
		
		/// <summary>
		/// Die Position als String.
		/// </summary>
		public string ThePosStr=string.Empty;
		
		public BitmapHelper_TextOutput()
		{
		}
		
		public void Draw(Graphics g)
		{
			// The background is drawn first so the text is painted over it, and it gets the same
			// text, position and font.
			if(TheBackground.Withbackcol)TheBackground.Draw(g,TheText,ThePos,TheFont.Font);
			TheFont.Draw(g,TheText,ThePos);
		}
		
		public void Save(MyXML xml)
		{
			xml.AddElement("TextOutput");
			xml.AddAttribute("Text",TheText);
			xml.AddAttribute("Pos",MyConvert.FromPointF(ThePos));
			xml.AddAttribute("PosStr",ThePosStr);
			xml.EndElement();
			
			xml.AddElement("Background");
			xml.AddAttribute("WithBackcol",MyConvert.FromBool(TheBackground.Withbackcol));
			xml.AddAttribute("Color",MyConvert.FromColor(TheBackground.Backcolor));
			xml.EndElement();
			
			xml.AddElement("Font");
			xml.AddAttribute("Color",MyConvert.FromColor(TheFont.FontColor));
			xml.AddAttribute("Font",MyConvert.FromFont(TheFont.Font));
			xml.EndElement();
		}
		
		public void Load(System.Xml.XmlNode node)
		{
			var list=node.ChildNodes;
			// The child list is taken from the parent first, so the later lookups still search its
			// children after node is reassigned.
			node=MyXML.FromList(list,"TextOutput");
			// A missing attribute makes the indexer return null, so this throws rather than
			// keeping the default value.
			TheText=node.Attributes["Text"].InnerText;
			ThePos=MyConvert.ToPointF(node.Attributes["Pos"].InnerText);
			ThePosStr=node.Attributes["PosStr"].InnerText;
			
			node=MyXML.FromList(list,"Background");
			TheBackground.Withbackcol=MyConvert.ToBool(node.Attributes["WithBackcol"].InnerText);
			TheBackground.Backcolor=MyConvert.ToColor(node.Attributes["Color"].InnerText);
			
			node=MyXML.FromList(list,"Font");
			TheFont.FontColor=MyConvert.ToColor(node.Attributes["Color"].InnerText);
			TheFont.Font=MyConvert.ToFont(node.Attributes["Font"].InnerText);
		}
	}
}
