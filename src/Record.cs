/*
 * Plain record of eight fields that writes itself to a binary stream and reads itself back from
 * one. Serialize and Deserialize use the same fixed field order and types, so a change to one must
 * be made in the other, or every later field is read from the wrong bytes.
 */
namespace App {
    using System;
    using System.Collections.Generic;
    using System.IO;
    
    
    public class Record {
        
        public string Title;
        
        public int Priority;
        
        public string Category;
        
        public long Timestamp;
        
        public int Size;
        
        public bool IsEnabled;
        
        public int Line;
        
        public int Column;
        
        public void Serialize(BinaryWriter writer) {
            // BinaryWriter throws on a null string, so Title and Category must be set before
            // writing.
            writer.Write(this.Title);
            writer.Write(this.Priority);
            writer.Write(this.Category);
            writer.Write(this.Timestamp);
            writer.Write(this.Size);
            writer.Write(this.IsEnabled);
            writer.Write(this.Line);
            writer.Write(this.Column);
        }
        
        public void Deserialize(BinaryReader reader) {
            this.Title = reader.ReadString();
            this.Priority = reader.ReadInt32();
            this.Category = reader.ReadString();
            this.Timestamp = reader.ReadInt64();
            this.Size = reader.ReadInt32();
            this.IsEnabled = reader.ReadBoolean();
            this.Line = reader.ReadInt32();
            this.Column = reader.ReadInt32();
        }
    }
}
