/*
 * Carries one attribute through the writer's event: its name, its original value, a replacement
 * value that starts equal to the original, and a cancel flag, plus the delegate type for handlers.
 */
using System;

namespace Syderel.D
{
    public class SubstituteValueEventArgs : EventArgs
    {
        private bool m_Cancel;
        private String m_name;
        
        private String m_value;
        
        /// <summary>
        /// Starts as the attribute's own value until a listener replaces it.
        /// </summary>
        private String m_newvalue;
        public SubstituteValueEventArgs(String name, String value) : base() {
            m_name = name;
            m_value= value;
            m_newvalue = value;
        }

        /// <summary>
        /// This defaults to false, and when a listener sets it to true the writer skips the
        /// attribute entirely and ignores any NewValue.
        /// </summary>
        public bool Cancel {
            set {
                m_Cancel = value;
            }
            get {
                return m_Cancel;
            }
        }

        public String Name {
            set  {
                m_name = value;
            }
            get {
                return m_name;
            }
        }

        /// <summary>
        /// Changing Value leaves NewValue untouched, and NewValue is what the writer actually
        /// writes.
        /// </summary>
        public String Value {
            set {
                m_value = value;
            }
            get {
                return m_value;
            }
        }
        public String NewValue {
            set {
                m_newvalue = value;
            }
            get {
                return m_newvalue;
            }
        }
    }
    public delegate void SubstituteValueEventHandler(object sender,SubstituteValueEventArgs e);
}
