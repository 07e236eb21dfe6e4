/*
 * A writer that lets listeners veto or rewrite each attribute before it is written, raising
 * WritingAttribute with a SubstituteValueEventArgs and writing NewValue unless Cancel is set.
 */
using System;
using System.Web.UI;

namespace Syderel.D {
	public class SelectiveHtmlTextWriter : HtmlTextWriter {
		
		private SubstituteValueEventHandler m_WritingAttribute;

		/// <summary>
		/// Output goes straight to the given writer's inner writer, so any overrides on that writer
		/// itself are bypassed.
		/// </summary>
		public SelectiveHtmlTextWriter(HtmlTextWriter writer) : base(writer.InnerWriter) {
		}

		public event SubstituteValueEventHandler WritingAttribute {
			add {
				m_WritingAttribute += value;
			}
			remove {
				m_WritingAttribute -= value;
			}
		}

		public override void WriteAttribute(string name, string value, bool fEncode) {

			String newValue = value;
			SubstituteValueEventArgs e = new SubstituteValueEventArgs(name, value);
			// With listeners attached and no cancel, the written value is NewValue, which starts
			// as the original.
			if (m_WritingAttribute != null) {
				m_WritingAttribute(this, e);
				if (e.Cancel == false)
					newValue = e.NewValue;
			}
			if (e.Cancel == false)
				base.WriteAttribute(name, newValue, fEncode);
		}

	}
}
