namespace App {
    using System;
    using System.Collections.Generic;
    using System.IO;
    
    
    /// <summary>
    /// Serialize and Deserialize must use the same field order and types, because the stream has no
    /// field names. BinaryWriter throws on a null Title or Category.
    /// </summary>
    public class Record {
        
        public string Title;
        
        public int Priority;
        
        public string Category;
        
        public long Timestamp;
        
        public int Size;
        
        public bool IsEnabled;
        
        public int Line;
        
        public int Column;
        
        public void Serialize(BinaryWriter l) {
            l.Write(this.Title);
            l.Write(this.Priority);
            l.Write(this.Category);
            l.Write(this.Timestamp);
            l.Write(this.Size);
            l.Write(this.IsEnabled);
            l.Write(this.Line);
            l.Write(this.Column);
        }
        
        /// <summary>
        /// A change in order or type here must be mirrored in Serialize, or every later field is
        /// misread.
        /// </summary>
        public void Deserialize(BinaryReader l) {
            this.Title = l.ReadString();
            this.Priority = l.ReadInt32();
            this.Category = l.ReadString();
            this.Timestamp = l.ReadInt64();
            this.Size = l.ReadInt32();
            this.IsEnabled = l.ReadBoolean();
            this.Line = l.ReadInt32();
            this.Column = l.ReadInt32();
        }
    }
}
