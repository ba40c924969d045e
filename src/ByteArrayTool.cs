/*
 * Collects bytes written one at a time into an in-memory stream and returns a copy of everything
 * written so far as an array.
 */
using System.IO;
using UnityEngine;

public class ByteArrayTool
{

    private MemoryStream stream;
    private BinaryWriter writer;

    public ByteArrayTool()
    {
        stream = new MemoryStream();
        writer = new BinaryWriter(stream);
    }

    public void writeByte(byte value)
    {
        writer.Write(value);
    }

    public byte[] GetAllBytes()
    {
        byte[] bytes = new byte[stream.Length];
        stream.Position = 0;
        // Reading every byte leaves Position at the end again, so later writeByte calls append
        // after the data already returned.
        stream.Read(bytes, 0, bytes.Length);
        return bytes;
    }




}
