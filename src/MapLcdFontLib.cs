/*
 * Holds an LCD character set, a 16×16 array of 5×8 dot-matrix characters with a name, a comment
 * and an attached PDF, and stores it in a flat binary layout. SaveToStream and ReadFromStream walk
 * the same field order with BinaryWriter and BinaryReader. The file methods only copy whole byte
 * arrays between a FileStream and a MemoryStream around those calls. The save and load methods
 * report failure by returning false rather than throwing.
 */
using System;
using System.Drawing;
using System.IO;

[Serializable]
public class LcdChar
{
    public bool User { get; set; }
    /// <summary>
    /// The value (−1, −1) means no linked cell: Point(int) puts the low 16 bits in X and the high
    /// 16 bits in Y, so −1 yields −1 for both.
    /// </summary>
    public Point DubAddr { get; set; }
    /// <summary>
    /// Indexed [column 0–4, row 0–7].
    /// </summary>
    public bool[, ] Dots { get; set; }
    public char Symbol { get; set; }

    public LcdChar()
    {
        User = false;
        DubAddr = new Point(-1);
        Symbol = '\0';
        Dots = new bool[5, 8];
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                Dots[i, j] = false;
            }
        }
    }

    /// <summary>
    /// Clone copies the bool array, so later changes to the caller's array do not reach this
    /// character, and GetDots returns a copy in the same way.
    /// </summary>
    public void SetDots(bool[, ] dots)
    {
        Dots = (bool[, ])dots.Clone();
    }

    public bool[, ] GetDots()
    {
        return (bool[, ])Dots.Clone();
    }
}

[Serializable]
public class LcdFont
{
    public string Version { get; set; }
    public LcdChar[, ] Chars { get; set; }
    public string FontName { get; set; }
    public string Comment { get; set; }
    public MemoryStream PdfDatasheet { get; set; }


    public LcdFont()
    {
        Version = "0.0.1";
        FontName = " ";
        Comment = " "; 
        PdfDatasheet = new MemoryStream();
        // All 256 entries are created up front, because ReadFromStream fills existing objects
        // rather than creating new ones.
        Chars = new LcdChar[16, 16];
        for (int i = 0; i < 16; i++)
        {
            for (int j = 0; j < 16; j++)
            {
                Chars[i, j] = new LcdChar();
            }
        }
    }

    public bool SaveToStream(MemoryStream stream)
    {
        try
        {
            // Each character is one record: a bool (1 byte), two Int32 values, Symbol in the
            // writer's UTF-8 encoding (1 byte for ASCII) and 40 bools. That makes 50 bytes for an
            // ASCII symbol, written with i outer and j inner exactly as the reader expects.
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Version);
            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    writer.Write(Chars[i, j].User);
                    writer.Write(Chars[i, j].DubAddr.X);
                    writer.Write(Chars[i, j].DubAddr.Y);
                    writer.Write(Chars[i, j].Symbol);
                    for (int x = 0; x < 5; x++)
                    {
                        for (int y = 0; y < 8; y++)
                        {
                            writer.Write(Chars[i, j].Dots[x, y]);
                        }
                    }
                }
            }
            // An empty name or comment is stored as a single space, and the replacement is also
            // kept on this object.
            if (FontName.Length < 1)
            {
                FontName = " ";
            }
            writer.Write(FontName);
            if (Comment.Length < 1)
            {
                Comment = " ";
            }
            writer.Write(Comment);
            // An Int32 length prefix precedes the PDF bytes; a length of 0 means there is no
            // datasheet.
            if (PdfDatasheet.Length > 0)
            {
                byte[] pdf_byte = PdfDatasheet.ToArray();
                writer.Write(pdf_byte.Length);
                writer.Write(pdf_byte, 0, pdf_byte.Length);
            }
            else
            {
                writer.Write(0);
            }
            // Closing the writer also closes the given stream. SaveToFile can still call ToArray
            // on it, because MemoryStream keeps its contents after being closed.
            writer.Close();
            return true;
        }
        catch
        {
        }
        return false;
    }

    public bool SaveToFile(string fileName)
    {
        if (fileName == string.Empty)
        {
            return false;
        }
        MemoryStream mStream = new MemoryStream();
        if (SaveToStream(mStream))
        {
            try
            {
                // FileMode.Create truncates any existing file with this name.
                FileStream wrFile = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                byte[] bytes = mStream.ToArray();
                wrFile.Write(bytes, 0, bytes.Length);
                wrFile.Close();
                mStream.Close();
                return true;
            }
            catch
            {
            }
        }
        return false;
    }

    public bool ReadFromStream(MemoryStream stream)
    {
        try
        {
            BinaryReader reader = new BinaryReader(stream);
            // Rewinds the stream first, so one that was just written can be passed in directly, as
            // ReadFromFile does.
            reader.BaseStream.Position = 0;
            Version = reader.ReadString();
            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    // Overwrites the existing entries in place. If reading fails partway, Version
                    // and every character already read keep their new values.
                    Chars[i, j].User = reader.ReadBoolean();
                    Chars[i, j].DubAddr = new Point(reader.ReadInt32(), reader.ReadInt32());
                    Chars[i, j].Symbol = reader.ReadChar();
                    for (int x = 0; x < 5; x++)
                    {
                        for (int y = 0; y < 8; y++)
                        {
                            Chars[i, j].Dots[x, y] = reader.ReadBoolean();
                        }
                    }
                }
            }
            FontName = reader.ReadString();
            Comment = reader.ReadString();
            int length = reader.ReadInt32();
            // Clears the old datasheet before writing the new bytes in.
            PdfDatasheet.SetLength(0);
            if (length > 0)
            {
                byte[] pdf_byte = reader.ReadBytes(length);
                PdfDatasheet.Write(pdf_byte, 0, length);
            }
            reader.Close();
            return true;
        }
        catch 
        {
            return false;
        }
    }

    public bool ReadFromFile(string fileName)
    {
        if (fileName == string.Empty)
        {
            return false;
        }
        try
        {
            FileStream rdFile = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            MemoryStream mStream = new MemoryStream();
            // Reads the whole file with a single Read call into a buffer sized to the file's
            // length.
            byte[] bytes = new byte[rdFile.Length];
            rdFile.Read(bytes, 0, bytes.Length);
            mStream.Write(bytes, 0, bytes.Length);
            if (ReadFromStream(mStream))
            {
                rdFile.Close();
                mStream.Close();
                return true;
            }
        }
        catch
        {
        }            
        return false;
    }
}
