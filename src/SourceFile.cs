/*
 * Turns one unit's lines into a chain of tokens and hands it to SyntaxBuilder. Callers fill Lines
 * and LineNumbers in step, each line with its listing index, and set Defines, Macros and Root
 * before calling Process. Process blanks text inside brace blocks, cuts comment tails, splits what
 * remains into tokens tagged with their listing line, links each token to its neighbours, and runs
 * SyntaxBuilder with the three lookups. Report writes the processed lines and then the tokens into
 * Program's warnings.
 */
namespace App {
    using Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    
    
    public class SourceFile {
        
        /// <summary>
        /// Outside quotes, any character of this string ends the current token, and unless it is a
        /// space or a double quote it is emitted as a token of its own.
        /// </summary>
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
                    // A line holding the GetString0 marker but no single quote is simply cut at
                    // the marker.
                    if ((this.Lines[i].IndexOf('\'') < 0)) {
                        this.Lines[i] = this.Lines[i].Substring(0, index);
                    }
                    else {
                        StringBuilder builder = new StringBuilder();
                        bool inQuote = false;
                        int j = 0;
                        int length = this.Lines[i].Length;
                        bool found = false;
                        // With a quote present, the line is copied up to the first "//" outside
                        // single quotes, or kept whole if there is none. In "a 'x//y' // z" the
                        // first pair lies inside quotes, so "a 'x//y' " is kept.
                        while (((found == false) 
                                    && (j < length))) {
                            if ((this.Lines[i][j] == '\'')) {
                                inQuote = !inQuote;
                            }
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
        /// Depth carries across lines, so a block may span many of them. A line with no brace
        /// inside a block becomes empty. On any other line, each character inside a block is
        /// replaced by a space so positions stay put: "a {b} c" at depth 0 becomes "a", five
        /// spaces, then "c".
        /// </summary>
        private void StripBlocks() {
            int depth = 0;
            for (int i = 0; (i < this.Lines.Count); i = (i + 1)) {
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
                            // '{' raises the depth before its own character is copied and '}'
                            // lowers it afterwards, so both braces count as inside the block and
                            // are blanked.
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
        
        private void AddToken(string name, int line) {
            Token token = new Token();
            token.Name = name;
            // FindTask and FindTasksInScope compare the source line number against a task's line
            // range.
            token.Line = line;
            this.Tokens.Add(token);
        }
        
        /// <summary>
        /// Quote state and the token-start flag live outside the line loop, so an unclosed quote
        /// carries into the next line. A token still pending at the end of a line is flushed there.
        /// </summary>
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
                        // Inside a single-quoted literal a doubled quote is taken as one escaped
                        // quote: the second quote is consumed and the literal stays open.
                        if ((((s.Length > (j + 1)) 
                                    && (s[(j + 1)] == '\'')) 
                                    && inSingleQuote)) {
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
                    // Double-quote marks are never copied, so "a b" gives the single token a b
                    // with its space. Within single quotes nothing after the opening mark is
                    // copied until the closing one, so only the two marks reach the token.
                    if ((((isSpace == false) 
                                || inLiteral) 
                                && (s[j] != '"'))) {
                        if (((inSingleQuote == false) 
                                    || (inLiteral == false))) {
                            builder.Append(s[j]);
                            atTokenStart = false;
                        }
                    }
                    // After the flush above, the delimiter just appended is emitted as its own
                    // token. A name, a delimiter and a name written together therefore give three
                    // tokens.
                    if (((isDelimiter == true) 
                                && (inLiteral == false))) {
                        this.AddToken(builder.ToString(), this.LineNumbers[i]);
                        builder.Clear();
                        atTokenStart = true;
                    }
                    // This is updated last, so an opening quote's own step is still handled as
                    // outside the literal.
                    inLiteral = (inSingleQuote || inDoubleQuote);
                }
                if ((builder.Length != 0)) {
                    this.AddToken(builder.ToString(), this.LineNumbers[i]);
                    builder.Clear();
                    atTokenStart = true;
                }
            }
        }
        
        /// <summary>
        /// Chains the tokens in order across all lines: Parent is the previous token, Child the
        /// next, and the first token has no Parent.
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
        /// Tokenizing follows both strips, so blanked block text and comment tails yield no tokens.
        /// Linking needs the complete token list, so it comes after tokenizing.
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
        
        /// <summary>
        /// Writes each line, then the GetString1 text, then each token with its listing line and
        /// name, all through StringTable format strings.
        /// </summary>
        public void Report() {
            this.Lines.ForEach(line => Program.AddWarning(StringTable.GetString23(), line));
            Program.AddWarning(StringTable.GetString1());
            this.Tokens.ForEach(node => Program.AddWarning(StringTable.GetString154(), node.Line, node.Name));
        }
    }
}
