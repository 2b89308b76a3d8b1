/*
 * A serializable pair of text and value for list data, with Value marked as the key field for data
 * binding.
 */
using System;
using System.ComponentModel;

namespace LantaVio
{
    [Serializable]
    public class SelectRow
    {
        private string _text;
        private string _value;

        /// <summary>
        /// A default row has empty text and the value "-1".
        /// </summary>
        public SelectRow()
        {
            _text = "";
            _value = "-1";
        }

        public SelectRow(string text, string value)
        {
            Text = text;
            Value = value;
        }

        [DataObjectField(false)]
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        [DataObjectField(true)]
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
    }
}
