/*
 * Holds a printer name and a settings stream for a layout; every Layout constructor creates one,
 * reachable through Layout.PrinterSetting. Unlike Layout.Content, which copies raw bytes and
 * leaves the copy at its end, the Content getter here decodes a read-only stream to text and
 * stores that text again.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;


namespace RalnoRa.Utils.Printing
{
    [Browsable(false)]
    public class PrinterSettings
    {
        string _printerName;

        Stream _content;

        
        public string PrinterName
        {
            get
            {
                return _printerName;
            }
            set
            {
                _printerName = value;
            }
        }
        public Stream Content
        {
            get
            {
                // A read-only stream is replaced by a writable copy of its text as UTF-16 bytes,
                // two per character, positioned at the start.
                if (_content != null && !_content.CanWrite && _content.CanRead)
                {
                    // StreamReader decodes with its default encoding, so the stored bytes can
                    // differ from the source bytes; a three-character text always becomes six
                    // bytes.
                    var str = new StreamReader(_content).ReadToEnd();
                    var bytes = new byte[str.Length * 2];
                    Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
                    if (bytes != null)
                    {
                        _content = new MemoryStream();
                        _content.Write(bytes, 0, bytes.Length);
                        _content.Position = 0;
                    }
                }
                return _content;
            }
            set
            {
                _content = value;
            }
        }


    }
}
