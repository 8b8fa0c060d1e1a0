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
namespace App {
    using Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    
    
    /// <summary>
    /// Lines and LineNumbers are parallel: LineNumbers[i] is the number given to tokens from
    /// Lines[i], so both must have the same count. Defines, Macros and Root are not created here
    /// and must be set before Process.
    /// </summary>
    public class SourceFile {
        
        private static string delimiters = StringTable.GetString2();
        
        public List<string> Lines { get; set; }
        
        public List<int> LineNumbers { get; set; }
        
        public List<Token> Tokens { get; set; }
        
        public Dictionary<string, Document> Defines { get; set; }
        
        public Dictionary<string, Document> Macros { get; set; }
        
        public Document Root { get; set; }
        
        public SourceFile() {
            this.Lines = new List<string>();
            this.LineNumbers = new List<int>();
            this.Tokens = new List<Token>();
        }
        
        private void StripComments() {
            for (int i = 0; (i < this.Lines.Count); i = (i + 1)) {
                int index = this.Lines[i].IndexOf(StringTable.GetString0());
                if ((index >= 0)) {
                    // With no single quote on the line, it is cut at the first match of the marker
                    // without scanning.
                    if ((this.Lines[i].IndexOf('\'') < 0)) {
                        this.Lines[i] = this.Lines[i].Substring(0, index);
                    }
                    else {
                        StringBuilder builder = new StringBuilder();
                        bool inQuote = false;
                        int j = 0;
                        int length = this.Lines[i].Length;
                        bool found = false;
                        while (((found == false) 
                                    && (j < length))) {
                            if ((this.Lines[i][j] == '\'')) {
                                inQuote = !inQuote;
                            }
                            // A '/' '/' pair opens a comment only outside single quotes. "x =
                            // '//'; // c" keeps "x = '//'; ".
                            found = ((((j + 1) < length) 
                                        && ((this.Lines[i][j] == '/') 
                                            && (this.Lines[i][(j + 1)] == '/'))) 
                                        && (inQuote == false));
                            if ((found == false)) {
                                builder.Append(this.Lines[i][j]);
                            }
                            j = (j + 1);
                        }
                        this.Lines[i] = builder.ToString();
                    }
                }
            }
        }
        
        /// <summary>
        /// Blanks everything inside braces, tracking depth across lines. Both braces and the text
        /// between them become spaces, so "a{b}c" becomes "a   c" and columns keep their positions.
        /// </summary>
        private void StripBlocks() {
            int depth = 0;
            for (int i = 0; (i < this.Lines.Count); i = (i + 1)) {
                // Lines inside a block that have no brace are emptied. Lines at depth 0 with no
                // brace pass through the else branch unchanged.
                if ((((this.Lines[i].IndexOf('{') < 0) 
                            && (this.Lines[i].IndexOf('}') < 0)) 
                            && (depth > 0))) {
                    this.Lines[i] = string.Empty;
                }
                else {
                    StringBuilder builder = new StringBuilder();
                    int commentIndex = this.Lines[i].IndexOf(StringTable.GetString0());
                    for (int j = 0; (j < this.Lines[i].Length); j = (j + 1)) {
                        // A brace at or after the comment marker neither opens nor closes a block.
                        if (((this.Lines[i][j] == '{') 
                                    && ((commentIndex == -1) 
                                        || (commentIndex > j)))) {
                            depth++;
                        }
                        if ((depth <= 0)) {
                            builder.Append(this.Lines[i][j]);
                        }
                        else {
                            builder.Append(' ');
                        }
                        if (((this.Lines[i][j] == '}') 
                                    && ((commentIndex == -1) 
                                        || (commentIndex > j)))) {
                            depth--;
                        }
                    }
                    this.Lines[i] = builder.ToString();
                }
            }
        }
        
        private void AddToken(string l, int m) {
            Token n = new Token();
            n.Name = l;
            // Size holds the source line number. FindTask and FindTasksInScope compare it against
            // a task's line range.
            n.Size = m;
            this.Tokens.Add(n);
        }
        
        private void Tokenize() {
            bool inLiteral = false;
            bool inSingleQuote = false;
            bool inDoubleQuote = false;
            bool atTokenStart = true;
            StringBuilder builder = new StringBuilder();
            for (int i = 0; (i < this.Lines.Count); i = (i + 1)) {
                builder.Clear();
                string s = this.Lines[i].Trim();
                for (int j = 0; (j < s.Length); j = (j + 1)) {
                    bool isSpace = (s[j] == ' ');
                    if ((isSpace && atTokenStart)) {
                        continue;
                    }
                    bool isDelimiter = (delimiters.IndexOf(s[j]) >= 0);
                    if (((s[j] == '\'') 
                                && (inDoubleQuote == false))) {
                        if ((((s.Length > (j + 1)) 
                                    && (s[(j + 1)] == '\'')) 
                                    && inSingleQuote)) {
                            // A doubled quote inside a single-quoted literal is an escaped quote.
                            // Skipping the second one keeps the literal open and appends nothing.
                            j = (j + 1);
                        }
                        else {
                            inSingleQuote = (inSingleQuote == false);
                            if ((inSingleQuote == false)) {
                                inLiteral = false;
                            }
                        }
                    }
                    if (((s[j] == '"') 
                                && (inSingleQuote == false))) {
                        inDoubleQuote = (inDoubleQuote == false);
                    }
                    if ((((isDelimiter || isSpace) 
                                && (inLiteral == false)) 
                                && (atTokenStart == false))) {
                        this.AddToken(builder.ToString(), this.LineNumbers[i]);
                        builder.Clear();
                        atTokenStart = true;
                    }
                    if ((((isSpace == false) 
                                || inLiteral) 
                                && (s[j] != '"'))) {
                        if (((inSingleQuote == false) 
                                    || (inLiteral == false))) {
                            builder.Append(s[j]);
                            // Single-quoted literal content is never appended: only the opening
                            // and closing quotes are kept, so 'abc' becomes the token ''.
                            // Double-quoted content is kept without its quotes, since '"' is never
                            // appended.
                            atTokenStart = false;
                        }
                    }
                    // A delimiter ends the pending token and is then flushed as a token of its
                    // own. For example, with '+' as a delimiter, "a+b" yields "a", "+" and "b".
                    if (((isDelimiter == true) 
                                && (inLiteral == false))) {
                        this.AddToken(builder.ToString(), this.LineNumbers[i]);
                        builder.Clear();
                        atTokenStart = true;
                    }
                    // This is updated after the character is handled, so an opening quote is still
                    // processed as outside a literal and is appended.
                    inLiteral = (inSingleQuote || inDoubleQuote);
                }
                // Quote state carries over to the next line, but any text still pending is flushed
                // as a token at the end of each line.
                if ((builder.Length != 0)) {
                    this.AddToken(builder.ToString(), this.LineNumbers[i]);
                    builder.Clear();
                    atTokenStart = true;
                }
            }
        }
        
        /// <summary>
        /// Links the tokens in list order across line boundaries. The first token's Parent and the
        /// last token's Child stay null.
        /// </summary>
        private void LinkTokens() {
            Token previous = null;
            this.Tokens.ForEach(node => {
                node.Parent = previous;
                if ((previous != null))
                    previous.Child = node;
                previous = node;
            });
        }
        
        /// <summary>
        /// Blocks and comments must be stripped before tokenizing. Tokens must be linked before
        /// SyntaxBuilder runs, because it walks Parent and Child.
        /// </summary>
        public void Process() {
            this.StripBlocks();
            this.StripComments();
            this.Tokenize();
            this.LinkTokens();
            SyntaxBuilder b = new SyntaxBuilder();
            b.Nodes = this.Tokens;
            b.Symbols = this.Defines;
            b.Aliases = this.Macros;
            b.Context = this.Root;
            b.Run();
        }
        
        public void Report() {
            this.Lines.ForEach(line => Program.AddWarning(StringTable.GetString23(), line));
            Program.AddWarning(StringTable.GetString1());
            this.Tokens.ForEach(node => Program.AddWarning(StringTable.GetString154(), node.Size, node.Name));
        }
    }
}
namespace App {
    using Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    
    
    public class SyntaxBuilder {
        
        private List<Token> unresolved = new List<Token>();
        
        public List<Token> Nodes { get; set; }
        
        public Dictionary<string, Document> Symbols { get; set; }
        
        public Dictionary<string, Document> Aliases { get; set; }
        
        public Document Context { get; set; }
        
        private void PropagateScopes() {
            IEnumerable<Token> enumerable = this.Nodes.Where<Token>(n => n.IsSimpleKeyword());
            IEnumerable<Token> enumerable2 = this.Nodes.Where<Token>(n => n.IsTypeKeyword());
            // Each token from two after the keyword takes the scope as its Kind. This stops at an
            // empty name or either stop token, and tokens named GetString5 are passed over without
            // being marked.
            foreach (Token current in enumerable) {
                string scope = StringTable.GetString3();
                if ((current.Parent.Name == StringTable.GetString4())) {
                    scope = current.Parent.Parent.Name;
                }
                Token node = current.Child.Child;
                while (((node.Name.Length > 0) 
                            && ((node.Name != StringTable.GetString6()) 
                            && (node.Name != StringTable.GetString7())))) {
                    if ((node.Name != StringTable.GetString5())) {
                        node.Kind = scope;
                    }
                    node = node.Child;
                }
            }
            // For a type keyword, only the single token two after it is marked, and only if it is
            // not itself followed by a GetString4 token.
            foreach (Token current in enumerable2) {
                string scope = StringTable.GetString3();
                if ((current.Parent.Name == StringTable.GetString4())) {
                    scope = current.Parent.Parent.Name;
                }
                Token node2 = current.Child.Child;
                if (((node2.Name.Length > 0) 
                            && ((node2.Name != StringTable.GetString6()) 
                            && (node2.Child.Name != StringTable.GetString4())))) {
                    node2.Kind = scope;
                }
            }
        }
        
        private void CollectArguments() {
            IEnumerable<Token> enumerable = this.Nodes.Where<Token>(n => (n.Name == StringTable.GetString69()));
            foreach (Token current in enumerable) {
                if ((current.Child.Child.Name == StringTable.GetString8())) {
                    string name = current.Child.Name;
                    List<Token> list = new List<Token>();
                    Token node = current.Child.Child.Child;
                    bool flag = true;
                    int depth = 0;
                    // A group starting with GetString9 is collected up to and including its
                    // balancing GetString11. Otherwise collection runs at depth 0 until a
                    // GetString7 or GetString11 token, or an empty name.
                    if ((node.Name == StringTable.GetString9())) {
                        while (flag) {
                            if (((node.Name == StringTable.GetString9()) 
                                        || (node.Name == StringTable.GetString10()))) {
                                depth++;
                            }
                            if ((node.Name == StringTable.GetString11())) {
                                depth--;
                            }
                            list.Add(node);
                            node = node.Child;
                            flag = ((depth > 0) 
                                        && (0 < node.Name.Length));
                        }
                    }
                    else {
                        while (flag) {
                            if (((node.Name == StringTable.GetString9()) 
                                        || (node.Name == StringTable.GetString10()))) {
                                depth++;
                            }
                            if ((node.Name == StringTable.GetString11())) {
                                depth--;
                            }
                            list.Add(node);
                            node = node.Child;
                            flag = (((depth > 0) 
                                        && (0 < node.Name.Length)) 
                                        || (((depth == 0) 
                                        && (0 < node.Name.Length)) 
                                        && ((node.Name != StringTable.GetString7()) 
                                        && (node.Name != StringTable.GetString11()))));
                        }
                    }
                    // Nested groups push several names onto the same token. ResolveFromStack tries
                    // them all before falling back to scope.
                    list.ForEach(n => n.Stack.Push(name));
                }
            }
        }
        
        private void ApplyDirectives() {
            // Text is set to the name two tokens back. ResolveTyped uses it as the type when Kind
            // is empty.
            IEnumerable<Token> enumerable = this.Nodes.Where<Token>(n => (n.Parent.Name == StringTable.GetString4()));
            foreach (Token current in enumerable) {
                current.Text = current.Parent.Parent.Name;
            }
        }
        
        /// <summary>
        /// Must run after PropagateScopes and ApplyDirectives, because tokens that received a Kind
        /// or Text are left out here.
        /// </summary>
        private void CollectUnresolved() {
            IEnumerable<Token> enumerable = this.Nodes.Where<Token>(n => ((((n.IsPrimitive() == false) 
                            && (n.IsNumeric() == false)) 
                            && (n.IsQualified() == false)) 
                            && (n.Kind.Length == 0)) 
                            && (n.Text.Length == 0));
            this.unresolved = enumerable.ToList<Token>();
        }
        
        /// <summary>
        /// Matches by key and by line range, inclusive at both ends. A task with Status() 10 and
        /// Progress() 20 matches tokens on lines 10 through 20. Returns null when nothing matches.
        /// </summary>
        private Task FindTask(Token l, string m) {
            IEnumerable<Task> enumerable = this.Context.GetTasks().Where<Task>(p => ((p.Key == m) 
                            && (p.Status() <= l.Size) 
                            && (p.Progress() >= l.Size)));
            return enumerable.FirstOrDefault<Task>();
        }
        
        private IEnumerable<Task> FindTasksInScope(Token l) {
            IEnumerable<Task> enumerable = this.Context.GetPending().Where<Task>(p => ((p.Status() <= l.Size) 
                            && (p.Progress() >= l.Size)));
            return enumerable;
        }
        
        private void ResolveUnresolved() {
            foreach (Token current in this.unresolved) {
                Task task = this.FindTask(current, current.Name);
                if ((task != null)) {
                    Document document = null;
                    // The Document registered for the task is preferred. Without one, the Task
                    // itself becomes the Element.
                    if (this.Symbols.TryGetValue(Document.Compose(task.GetTitle(), task.Priority()), out document)) {
                        current.Element = document;
                    }
                    else {
                        current.Element = task;
                    }
                }
                else {
                    this.ResolveFromStack(current);
                }
            }
        }
        
        private void ResolveTyped() {
            IEnumerable<Token> enumerable = this.Nodes.Where<Token>(n => ((n.Kind.Length > 0) 
                            || (n.Text.Length > 0)));
            foreach (Token current in enumerable) {
                string type = ((current.Kind.Length > 0) 
                            ? current.Kind : current.Text);
                // GetString3 is the default scope set by PropagateScopes and has no named task, so
                // it is resolved through the stack.
                if ((type == StringTable.GetString3())) {
                    this.ResolveFromStack(current);
                }
                else {
                    Task task = this.FindTask(current, type);
                    // Once a task matches the type, the other branches are never tried. If Symbols
                    // has no Document for it, Element stays unset.
                    if ((task != null)) {
                        Document document = null;
                        if (this.Symbols.TryGetValue(Document.Compose(task.GetTitle(), task.Priority()), out document)) {
                            current.Element = document.FindByName(current.Name, current.Size);
                        }
                    }
                    else if ((type == StringTable.GetString12())) {
                        this.ResolveInScope(current);
                    }
                    else if ((type == StringTable.GetString13())) {
                        this.ResolveInScope(current);
                    }
                    else if ((current.Name == StringTable.GetString14())) {
                        this.ResolveByNumber(current);
                    }
                    else if ((current.Name == StringTable.GetString15())) {
                        this.ResolveByNumber(current);
                    }
                    else if ((current.Name == StringTable.GetString16())) {
                        this.TryResolveItem(current);
                    }
                    else if ((current.Name == StringTable.GetString17())) {
                        this.TryResolveItemAlt(current);
                    }
                }
            }
        }
        
        private void ResolveItem(Token l) {
            string name = l.Parent.Parent.Name;
            // Looks for a completed task keyed by the name two tokens back. The item named two
            // tokens ahead is matched, and that token gets the Element, not l.
            IEnumerable<Task> enumerable = this.Context.GetDone().Where<Task>(p => (p.Key == name));
            Task task = enumerable.FirstOrDefault<Task>();
            if ((task != null)) {
                Document document = null;
                if (this.Symbols.TryGetValue(Document.Compose(task.GetTitle(), task.Priority()), out document)) {
                    string itemName = l.Child.Child.Name;
                    IEnumerable<Item> items = document.Items.Where<Item>(p => (((Record2)p).Key == itemName));
                    if ((items.Count<Item>() > 0)) {
                        l.Child.Child.Element = items.First<Item>();
                    }
                }
            }
        }
        
        private void TryResolveItem(Token l) {
            // Requires at least one completed task and a GetString18 token four positions back.
            if (((this.Context.GetDone().Count > 0) 
                        && (l.Parent.Parent.Parent.Parent.Name == StringTable.GetString18()))) {
                this.ResolveItem(l);
            }
        }
        
        private void TryResolveItemAlt(Token l) {
            if (((this.Context.GetDone().Count > 0) 
                        && (l.Parent.Parent.Parent.Parent.Name == StringTable.GetString19()))) {
                this.ResolveItem(l);
            }
        }
        
        private void ResolveByNumber(Token l) {
            string title = string.Empty;
            Task task = this.FindTask(l, l.Parent.Parent.Name);
            int number = -1;
            if ((task != null)) {
                title = task.GetTitle();
                number = task.Priority();
            }
            else {
                // When no task matches, the number comes from the integer two tokens ahead, with
                // zero ignored. If the third token ahead is GetString20, it comes instead from the
                // alias keyed by the capitalized name plus the fifth token ahead.
                title = this.Capitalize(l.Parent.Parent.Name);
                if ((l.Child.Child.Child.Name != StringTable.GetString20())) {
                    int parsed = 0;
                    if ((int.TryParse(l.Child.Child.Name, out parsed) 
                                && (parsed != 0))) {
                        number = parsed;
                    }
                }
                else {
                    string suffix = l.Child.Child.Child.Child.Child.Name;
                    Document alias = null;
                    if (this.Aliases.TryGetValue((title + suffix), out alias)) {
                        number = alias.Level;
                    }
                }
            }
            // Only a positive number is looked up. -1 means nothing was found.
            if ((number > 0)) {
                Document document = null;
                if (this.Symbols.TryGetValue(Document.Compose(title, number), out document)) {
                    l.Element = document;
                }
            }
        }
        
        /// <summary>
        /// Null or empty input returns an empty string. Otherwise the first letter is uppercased
        /// and the rest lowercased with the current culture, so "wORLD" becomes "World".
        /// </summary>
        private string Capitalize(string s) {
            if (string.IsNullOrEmpty(s)) {
                return string.Empty;
            }
            return string.Concat(char.ToUpper(s[0]).ToString(), s.Substring(1).ToLower());
        }
        
        /// <summary>
        /// The first stack name whose Document finds the token wins. If none does, every pending
        /// task covering the line is tried.
        /// </summary>
        private void ResolveFromStack(Token l) {
            foreach (string current in l.Stack) {
                Task task = this.FindTask(l, current);
                if ((task != null)) {
                    Document document = null;
                    if (this.Symbols.TryGetValue(Document.Compose(task.GetTitle(), task.Priority()), out document)) {
                        l.Element = document.FindByName(l.Name, l.Size);
                        if ((l.Element != null)) {
                            return;
                        }
                    }
                }
            }
            this.ResolveInScope(l);
        }
        
        private void ResolveInScope(Token l) {
            foreach (Task current in this.FindTasksInScope(l)) {
                Document document = null;
                if (this.Symbols.TryGetValue(Document.Compose(current.GetTitle(), current.Priority()), out document)) {
                    l.Element = document.FindByName(l.Name, l.Size);
                    if ((l.Element != null)) {
                        return;
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs last, so each Tag records the final resolution. Amount is the token's line.
        /// </summary>
        public void Export() {
            IEnumerable<Token> enumerable = this.Nodes.Where<Token>(n => (n.Element != null));
            foreach (Token current in enumerable) {
                Tag tag = new Tag();
                tag.Amount = current.Size;
                tag.Kind = this.Context.Key;
                tag.Name = this.Context.Code;
                tag.Size = this.Context.Level;
                current.Element.AddEntry(tag);
            }
        }
        
        /// <summary>
        /// Each step depends on the Kind, Text, Stack and unresolved list filled by the steps
        /// before it.
        /// </summary>
        public void Run() {
            this.PropagateScopes();
            this.CollectArguments();
            this.ApplyDirectives();
            this.CollectUnresolved();
            this.ResolveUnresolved();
            this.ResolveTyped();
            this.Export();
        }
        
        public void PrintUnresolved() {
            foreach (Task current in this.Context.GetPending()) {
                // Each line also repeats the total number of pending tasks.
                Program.AddWarning(StringTable.GetString21(), this.Context.Key, current.Key, current.GetTitle(), current.Status(), this.Context.GetPending().Count);
            }
        }
        
        public void PrintReport() {
            foreach (Token current in this.Nodes) {
                Program.AddWarning(StringTable.GetString22(), current.Size);
                // Names are padded to 31 characters to keep the report columns aligned.
                Program.AddWarning(StringTable.GetString23(), current.Name.PadRight(31));
                if ((current.Stack.Count<string>() > 0)) {
                    Program.AddWarning(StringTable.GetString24());
                    foreach (string name in current.Stack) {
                        Program.AddWarning(StringTable.GetString25(), name);
                    }
                    Program.AddWarning(StringTable.GetString26());
                }
                if ((current.Kind.Length > 0)) {
                    Program.AddWarning(StringTable.GetString27(), current.Kind);
                }
                if ((current.Text.Length > 0)) {
                    Program.AddWarning(StringTable.GetString28(), current.Text);
                }
                Program.AddWarning(StringTable.GetString29());
            }
            if ((this.unresolved.Count<Token>() > 0)) {
                Program.AddWarning(StringTable.GetString30());
            }
            foreach (Token current in this.unresolved) {
                Program.AddWarning(StringTable.GetString23(), current.Name);
            }
            Program.AddWarning(StringTable.GetString31());
            foreach (Token current in this.Nodes) {
                Program.AddWarning(StringTable.GetString23(), current.Name.PadRight(31));
                if ((current.Element != null)) {
                    Program.AddWarning(StringTable.GetString32(), current.Element.Key, current.Element.GetType().Name);
                    if ((current.Element is Task)) {
                        Program.AddWarning(StringTable.GetString33(), ((Task)(current.Element)).GetTitle());
                    }
                }
            }
        }
    }
}
