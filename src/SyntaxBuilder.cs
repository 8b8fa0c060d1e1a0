/*
 * Annotates a linked sequence of tokens and then resolves each token to a declaration held in
 * Context or in the Symbols documents. Run fixes the order of the passes. First, PropagateScopes,
 * CollectArguments and ApplyDirectives set each token's Kind, Stack and Text. CollectUnresolved
 * then sends tokens with none of these marks to ResolveUnresolved, while ResolveTyped handles the
 * marked ones. Both end in the shared stack and scope lookups. Export then stamps a Tag on every
 * element that was found. The private unresolved list is the only state shared between passes, and
 * Nodes, Symbols, Aliases and Context must all be set before Run.
 */
namespace App {
    using Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    
    
    public class SyntaxBuilder {
        
        /// <summary>
        /// Replaced by CollectUnresolved. It stays empty before Run, so PrintReport then shows no
        /// unresolved section.
        /// </summary>
        private List<Token> unresolved = new List<Token>();
        
        /// <summary>
        /// Tokens are walked through their Parent and Child links. The forward walks stop only at a
        /// token whose Name is empty, or at a named terminator, so each chain must end in such a
        /// token.
        /// </summary>
        public List<Token> Nodes { get; set; }
        
        /// <summary>
        /// Keyed by Document.Compose of a unit code and a level. Every resolution path builds its
        /// key this way.
        /// </summary>
        public Dictionary<string, Document> Symbols { get; set; }
        
        /// <summary>
        /// Keyed by a capitalized code joined with a suffix. Only ResolveByNumber reads it, taking
        /// the Level of the matching document.
        /// </summary>
        public Dictionary<string, Document> Aliases { get; set; }
        
        /// <summary>
        /// Supplies the tasks, variables and descriptions searched by line, and the key, code and
        /// level copied into every exported Tag.
        /// </summary>
        public Document Context { get; set; }
        
        /// <summary>
        /// For simple keywords, every token from two ahead up to an empty, GetString6 or GetString7
        /// name gets the scope as its Kind. GetString5 tokens are skipped but do not stop the walk.
        /// For type keywords, only the single token two ahead is marked.
        /// </summary>
        private void PropagateScopes() {
            foreach (Token current in this.Nodes.Where<Token>(n => n.IsSimpleKeyword())) {
                string scope = StringTable.GetString3();
                // With tokens X, GetString4, keyword, the scope becomes X. Otherwise it keeps the
                // GetString3 default, which ResolveTyped later sends to the stack lookup.
                if ((current.Parent.Name == StringTable.GetString4())) {
                    scope = current.Parent.Parent.Name;
                }
                // The token right after the keyword is never marked.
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
            foreach (Token current in this.Nodes.Where<Token>(n => n.IsTypeKeyword())) {
                string scope = StringTable.GetString3();
                if ((current.Parent.Name == StringTable.GetString4())) {
                    scope = current.Parent.Parent.Name;
                }
                Token node = current.Child.Child;
                // A token directly followed by GetString4 is left unmarked, because
                // ApplyDirectives gives that pattern its own Text.
                if (((node.Name.Length > 0) 
                            && ((node.Name != StringTable.GetString6()) 
                            && (node.Child.Name != StringTable.GetString4())))) {
                    node.Kind = scope;
                }
            }
        }
        
        /// <summary>
        /// For each GetString69 token whose second successor is GetString8, the token right after
        /// it names the group. That name is pushed onto the Stack of every token collected from
        /// three ahead.
        /// </summary>
        private void CollectArguments() {
            foreach (Token current in this.Nodes.Where<Token>(n => (n.Name == StringTable.GetString69()))) {
                if ((current.Child.Child.Name == StringTable.GetString8())) {
                    string name = current.Child.Name;
                    List<Token> list = new List<Token>();
                    Token node = current.Child.Child.Child;
                    bool collecting = true;
                    int depth = 0;
                    // A run opening with GetString9 is taken as one balanced group. For example,
                    // GetString9 a GetString11 b collects three tokens and stops before b, since
                    // depth is back to zero.
                    if ((node.Name == StringTable.GetString9())) {
                        while (collecting) {
                            if (((node.Name == StringTable.GetString9()) 
                                        || (node.Name == StringTable.GetString10()))) {
                                depth++;
                            }
                            if ((node.Name == StringTable.GetString11())) {
                                depth--;
                            }
                            list.Add(node);
                            node = node.Child;
                            collecting = ((depth > 0) 
                                        && (0 < node.Name.Length));
                        }
                    }
                    else {
                        // An unbracketed run also continues at depth zero and stops before
                        // GetString7, an unmatched GetString11 or an empty name. For example, a b
                        // GetString7 collects a and b. Any GetString11 that closes an inner
                        // GetString10 is still included.
                        while (collecting) {
                            if (((node.Name == StringTable.GetString9()) 
                                        || (node.Name == StringTable.GetString10()))) {
                                depth++;
                            }
                            if ((node.Name == StringTable.GetString11())) {
                                depth--;
                            }
                            list.Add(node);
                            node = node.Child;
                            collecting = (((depth > 0) 
                                        && (0 < node.Name.Length)) 
                                        || (((depth == 0) 
                                        && (0 < node.Name.Length)) 
                                        && ((node.Name != StringTable.GetString7()) 
                                        && (node.Name != StringTable.GetString11()))));
                        }
                    }
                    // A token inside several runs keeps every name. Names from later GetString69
                    // tokens in Nodes are pushed after the earlier ones.
                    list.ForEach(n => n.Stack.Push(name));
                }
            }
        }
        
        /// <summary>
        /// In X GetString4 Y, Y gets Text X. This is the same pattern that PropagateScopes uses to
        /// pick a scope.
        /// </summary>
        private void ApplyDirectives() {
            foreach (Token current in this.Nodes.Where<Token>(n => (n.Parent.Name == StringTable.GetString4()))) {
                current.Text = current.Parent.Parent.Name;
            }
        }
        
        /// <summary>
        /// Has to run after the three marking passes. A token with Kind or Text is left out here
        /// and is handled only by ResolveTyped, so the two resolution passes never share a token.
        /// </summary>
        private void CollectUnresolved() {
            this.unresolved = this.Nodes.Where<Token>(n => ((((n.IsPrimitive() == false) 
                            && (n.IsNumeric() == false)) 
                            && (n.IsQualified() == false)) 
                            && (n.Kind.Length == 0)) 
                            && (n.Text.Length == 0)).ToList<Token>();
        }
        
        /// <summary>
        /// Matches by key and by line range, inclusive at both ends. A task with RangeStart() 10 and
        /// RangeEnd() 20 matches tokens on lines 10 through 20. Returns null when nothing matches.
        /// </summary>
        private Task FindTask(Token token, string key) {
            // When several tasks match, the first in GetTasks order wins.
            return this.Context.GetTasks().Where<Task>(p => ((p.Key == key) 
                            && (p.RangeStart() <= token.Line) 
                            && (p.RangeEnd() >= token.Line))).FirstOrDefault<Task>();
        }
        
        private IEnumerable<Task> FindTasksInScope(Token token) {
            // Not filtered by key, and evaluated lazily on each enumeration.
            return this.Context.GetVariables().Where<Task>(p => ((p.RangeStart() <= token.Line) 
                            && (p.RangeEnd() >= token.Line)));
        }
        
        /// <summary>
        /// The token's own name is the task key. A matching task resolves to its unit's document if
        /// Symbols has one, and otherwise to the task itself.
        /// </summary>
        private void ResolveUnresolved() {
            foreach (Token current in this.unresolved) {
                Task task = this.FindTask(current, current.Name);
                if ((task != null)) {
                    Document document = null;
                    if (this.Symbols.TryGetValue(Document.Compose(task.GetUnitCode(), task.UnitLevel()), out document)) {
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
        
        /// <summary>
        /// Kind takes priority over Text. Once a task keyed by the type is found, none of the later
        /// branches run, even if its document is missing. The first two fallbacks test the type,
        /// and the rest test the token's own name.
        /// </summary>
        private void ResolveTyped() {
            foreach (Token current in this.Nodes.Where<Token>(n => ((n.Kind.Length > 0) 
                            || (n.Text.Length > 0)))) {
                string type = ((current.Kind.Length > 0) 
                            ? current.Kind : current.Text);
                if ((type == StringTable.GetString3())) {
                    this.ResolveFromStack(current);
                }
                else {
                    Task task = this.FindTask(current, type);
                    if ((task != null)) {
                        Document document = null;
                        if (this.Symbols.TryGetValue(Document.Compose(task.GetUnitCode(), task.UnitLevel()), out document)) {
                            // Resolves to the named member at that line within the unit, not to
                            // the document as a whole.
                            current.Element = document.FindByName(current.Name, current.Line);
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
        
        private void ResolveItem(Token token) {
            string name = token.Parent.Parent.Name;
            // Looks for a description keyed by the name two tokens back. The item named two
            // tokens ahead is matched, and that token gets the Element, not the given one.
            Task task = this.Context.GetDescriptions().Where<Task>(p => (p.Key == name)).FirstOrDefault<Task>();
            if ((task != null)) {
                Document document = null;
                if (this.Symbols.TryGetValue(Document.Compose(task.GetUnitCode(), task.UnitLevel()), out document)) {
                    string itemName = token.Child.Child.Name;
                    // Only the first item with that key is used. With no match, the Element of the
                    // token two ahead keeps its earlier value.
                    IEnumerable<Item> items = document.Items.Where<Item>(p => (p.Key == itemName));
                    if ((items.Count<Item>() > 0)) {
                        token.Child.Child.Element = items.First<Item>();
                    }
                }
            }
        }
        
        private void TryResolveItem(Token token) {
            // Requires at least one description and a GetString18 token four positions back.
            if (((this.Context.GetDescriptions().Count > 0) 
                        && (token.Parent.Parent.Parent.Parent.Name == StringTable.GetString18()))) {
                this.ResolveItem(token);
            }
        }
        
        /// <summary>
        /// Differs from TryResolveItem only by expecting GetString19 four tokens back.
        /// </summary>
        private void TryResolveItemAlt(Token token) {
            if (((this.Context.GetDescriptions().Count > 0) 
                        && (token.Parent.Parent.Parent.Parent.Name == StringTable.GetString19()))) {
                this.ResolveItem(token);
            }
        }
        
        /// <summary>
        /// Works out a unit code and level. A task keyed by the name two back supplies both.
        /// Otherwise that name is capitalized, and the level comes from the number two ahead or,
        /// when GetString20 follows it, from the alias for the name five ahead. For example, "abc"
        /// with "3" two ahead gives Compose("Abc", 3). A zero, negative or non-numeric level leaves
        /// number at -1, so no lookup is made.
        /// </summary>
        private void ResolveByNumber(Token token) {
            string code = string.Empty;
            Task task = this.FindTask(token, token.Parent.Parent.Name);
            int number = -1;
            if ((task != null)) {
                code = task.GetUnitCode();
                number = task.UnitLevel();
            }
            else {
                code = this.Capitalize(token.Parent.Parent.Name);
                if ((token.Child.Child.Child.Name != StringTable.GetString20())) {
                    int parsed = 0;
                    if ((int.TryParse(token.Child.Child.Name, out parsed) 
                                && (parsed != 0))) {
                        number = parsed;
                    }
                }
                else {
                    string suffix = token.Child.Child.Child.Child.Child.Name;
                    Document alias = null;
                    if (this.Aliases.TryGetValue((code + suffix), out alias)) {
                        number = alias.Level;
                    }
                }
            }
            if ((number > 0)) {
                Document document = null;
                if (this.Symbols.TryGetValue(Document.Compose(code, number), out document)) {
                    token.Element = document;
                }
            }
        }
        
        /// <summary>
        /// For example, "hELLO" becomes "Hello". The case change follows the current culture.
        /// </summary>
        private string Capitalize(string s) {
            if (string.IsNullOrEmpty(s)) {
                return string.Empty;
            }
            return string.Concat(char.ToUpper(s[0]).ToString(), s.Substring(1).ToLower());
        }
        
        /// <summary>
        /// The first stack name whose Document finds the token wins. If none does, every variable
        /// task covering the line is tried.
        /// </summary>
        private void ResolveFromStack(Token token) {
            foreach (string current in token.Stack) {
                Task task = this.FindTask(token, current);
                if ((task != null)) {
                    Document document = null;
                    if (this.Symbols.TryGetValue(Document.Compose(task.GetUnitCode(), task.UnitLevel()), out document)) {
                        // If FindByName returns null, the loop moves on to the next stack name.
                        // When no task matches any name, Element is left untouched until
                        // ResolveInScope runs.
                        token.Element = document.FindByName(token.Name, token.Line);
                        if ((token.Element != null)) {
                            return;
                        }
                    }
                }
            }
            this.ResolveInScope(token);
        }
        
        private void ResolveInScope(Token token) {
            // Variable tasks are tried in GetVariables order, and the first non-null FindByName
            // result stops the search. If nothing is found, Element holds the last result
            // assigned, or its earlier value if no document matched.
            foreach (Task current in this.FindTasksInScope(token)) {
                Document document = null;
                if (this.Symbols.TryGetValue(Document.Compose(current.GetUnitCode(), current.UnitLevel()), out document)) {
                    token.Element = document.FindByName(token.Name, token.Line);
                    if ((token.Element != null)) {
                        return;
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs last, so each Tag records the final resolution.
        /// </summary>
        public void Export() {
            // Each resolved token adds its own Tag, so an element reached by several tokens
            // collects several entries. Every call adds another set.
            foreach (Token current in this.Nodes.Where<Token>(n => (n.Element != null))) {
                Tag tag = new Tag();
                tag.Line = current.Line;
                tag.UnitKey = this.Context.Key;
                tag.UnitCode = this.Context.Code;
                tag.UnitLevel = this.Context.Level;
                current.Element.AddEntry(tag);
            }
        }
        
        /// <summary>
        /// The order matters. The marking passes must finish before CollectUnresolved splits the
        /// tokens, and Export needs the final Elements. Calling Run again pushes argument names a
        /// second time and exports the tags again.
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
            // Writes one warning per variable task in Context, giving the unit key, task key, unit
            // code and range start.
            foreach (Task current in this.Context.GetVariables()) {
                // Each line also repeats the total number of variables.
                Program.AddWarning(StringTable.GetString21(), this.Context.Key, current.Key, current.GetUnitCode(), current.RangeStart(), this.Context.GetVariables().Count);
            }
        }
        
        /// <summary>
        /// Prints three sections. The first dumps each token's line, name, stack, Kind and Text.
        /// The second lists the unresolved tokens under a header that appears only when there are
        /// any. The third shows what each token resolved to. The output is only meaningful after
        /// Run.
        /// </summary>
        public void PrintReport() {
            foreach (Token current in this.Nodes) {
                Program.AddWarning(StringTable.GetString22(), current.Line);
                // Pads names to 31 characters so the columns line up. Longer names are printed in
                // full.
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
                    // Only Task elements add a unit code line. Document and Item elements show
                    // just their key and type name.
                    if ((current.Element is Task)) {
                        Program.AddWarning(StringTable.GetString33(), ((Task)(current.Element)).GetUnitCode());
                    }
                }
            }
        }
    }
}
