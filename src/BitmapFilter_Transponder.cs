/*
 * Draws a list of symbol bitmaps over each frame with a configurable alpha, and keeps that list in
 * an XML file of Symbol entries. Convert starts the TCP client and then draws the symbols onto the
 * frame, while the add, remove and list-loading methods change the same symbol list. All access to
 * the list in those methods goes through lockThis1, so drawing and list edits don't overlap. The
 * filter's own Save and Load also write and read the list file's path and the TCP client's port
 * and IP.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using LordaVo.BitmapHelper.Controls;
using LordaVo.IO;

namespace LordaVo.BitmapHelper
{
	public class BitmapFilter_Transponder : BitmapFilter_MatrixBase
	{
		public List<Symbol_Bitmap> Symbol_bitmaps { get { return m_symbol_bitmaps; }}
			/// <summary>
			/// Guarded by lockThis1 in Convert, Add, Remove and LoadList.
			/// </summary>
			List<Symbol_Bitmap> m_symbol_bitmaps = new List<Symbol_Bitmap>();
			float m_overlayAlpha = 0.8f;

		public string ListFilename = string.Empty;

		public BitmapFilter_Transponder()
		{
			Name = "Transponder Overlay";
			// The matrix is the identity except the alpha entry, so colours pass through and only
			// alpha is scaled: with 0.8, an opaque 255 becomes 204.
			TheArray = new float[][] {
				new float[] {1, 0, 0, 0, 0},
				new float[] {0, 1, 0, 0, 0},
				new float[] {0, 0, 1, 0, 0},
				new float[] {0, 0, 0, m_overlayAlpha, 0}, // Red,Green,Blue,Alpha,w
				new float[] {0, 0, 0, 0, 1}
			};
			CreateMatrix();
		}

		override public Control_Base SettingsControl {
			get {
				// Created once on first access and reused afterwards.
				if (m_SettingsControl == null) {
					m_SettingsControl = new Control_Transponder(this);
				}
				return m_SettingsControl;
			}
		}

		public float OverlayAlpha {
			get { return m_overlayAlpha; }
			set {
				m_overlayAlpha = value;
				// CreateMatrix must run after TheArray changes, or the new alpha won't reach
				// ImageAttribute.
				TheArray[3][3] = m_overlayAlpha;
				CreateMatrix();
			}
		}

		/// <summary>
		/// Draws onto the given bitmap in place and returns that same instance. The TCP client is
		/// started on every call.
		/// </summary>
		override public Bitmap Convert(Bitmap bmp)
		{
			TCP_Client.Instance.Start();
			
			lock (lockThis1) {
				using (Graphics g = Graphics.FromImage(bmp)) {
					// Saving and restoring the state keeps the antialias setting from outliving
					// the symbol drawing.
					GraphicsState state = g.Save();
					g.SmoothingMode = SmoothingMode.AntiAlias;
					Symbol_Work.Draw(m_symbol_bitmaps, g, ImageAttribute);
					g.Restore(state);
				}
			}
			
			return bmp;
		}

		public void Add_SymbolBitmap(int nr, string filename)
		{
			lock (lockThis1) {
				Symbol_Bitmap sym = new Symbol_Bitmap(nr, filename);
				// Symbols whose bitmap is null are dropped without any error.
				if (sym.BMP != null) {
					m_symbol_bitmaps.Add(sym);
				}
			}
		}

		public void Remove_SymbolBitmap(int nr, string filename)
		{
			lock (lockThis1) {
				foreach (Symbol_Bitmap sym in m_symbol_bitmaps) {
					// Only the first entry matching both number and filename is removed. The break
					// leaves the loop before the enumerator runs again on the changed list.
					if (sym.Sym_Nr == nr && sym.Filename == filename) {
						m_symbol_bitmaps.Remove(sym);
						break;
					}
				}
			}
		}

		public void LoadList(string listfilename)
		{
			// A missing file leaves the current list and ListFilename unchanged.
			if (!File.Exists(listfilename)) return;

			ListFilename = listfilename;
			lock (lockThis1) Symbol_bitmaps.Clear();

			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file aren't fetched.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(ListFilename);
			XmlNode node = xmlDoc.SelectSingleNode("Symbols/Symbol");
			// Walks from the first Symbol through every following sibling and reads Number and
			// Filename attributes from each.
			while (node != null) {
				int nr   = MyConvert.ToInt(node.Attributes["Number"].InnerText);
				string filename = node.Attributes["Filename"].InnerText;
				Add_SymbolBitmap(nr, filename);
				node = node.NextSibling;
			}
		}

		public void SaveList(string listfilename)
		{
			// With an empty list nothing is written, so an existing file keeps its old contents.
			if (m_symbol_bitmaps.Count == 0) return;

			MyXML xml = new MyXML(listfilename);
			xml.AddElement("Symbols");
			foreach (Symbol_Bitmap symbmp in m_symbol_bitmaps) {
				xml.AddElement("Symbol");
				xml.AddAttribute("Number", symbmp.Sym_Nr.ToString());
				xml.AddAttribute("Filename", symbmp.Filename);
				xml.EndElement();
			}
			xml.EndElement();
			xml.Close();
		}

		override public void Save(MyXML xml)
		{
			xml.AddElement("Filter");
				xml.AddAttribute("Type", this.GetTypeString());
				xml.AddEndElement("Alpha", MyConvert.FromFloat(OverlayAlpha));
				xml.AddEndElement("ListFilename", ListFilename);
				xml.AddElement("TCPIP");
				xml.AddAttribute("Port", MyConvert.FromInt(TCP_Client.PORT));
				xml.AddAttribute("IP", TCP_Client.SERVER_IP);
				xml.EndElement();
			xml.EndElement();
		}
		
		override public void Load(XmlNode node)
		{
			// Assigning through the property also rebuilds the colour matrix.
			OverlayAlpha = MyConvert.ToFloat(MyXML.FromList(node, "Alpha"));
			ListFilename = MyXML.FromList(node, "ListFilename");
			XmlNodeList nodes = node.ChildNodes;
			XmlNode tcpip = MyXML.FromList(nodes, "TCPIP");
			TCP_Client.PORT = MyConvert.ToInt(tcpip.Attributes["Port"].InnerText);
			TCP_Client.SERVER_IP = tcpip.Attributes["IP"].InnerText;
			// Reloads the symbol list from the stored path before the base class reads its own
			// settings.
			if (!string.IsNullOrEmpty(ListFilename))
				LoadList(ListFilename);
			base.Load(node);
		}

	}
}
