/*
 * A node with a name, kind, text, line number, an Element, a string stack and links to a parent
 * and a child, plus tests that sort its Name into keyword groups. Each test compares only Name
 * against fixed resource tables. The constructor sets non-null defaults, so every test can run on
 * a fresh token. A missing parent or child link reads as a new empty token, which lets the tests
 * walk up the chain without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App
{
    /// <summary>
    /// 词法单元
    /// </summary>
    public class Token
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get { return name; } set { name = value; } }
        private string name;

        /// <summary>
        /// 行号
        /// </summary>
        public int Line { get { return line; } set { line = value; } }
        private int line;

        /// <summary>
        /// 引用类信息
        /// </summary>
        public Element Element { get { return element; } set { element = value; } }
        private Element element;

        /// <summary>
        /// 种类
        /// </summary>
        public string Kind { get { return kind; } set { kind = value; } }
        private string kind;

        /// <summary>
        /// 文本
        /// </summary>
        public string Text { get { return text; } set { text = value; } }
        private string text;

        /// <summary>
        /// 字符串栈
        /// </summary>
        public Stack<string> Stack { get { return stack; } set { stack = value; } }
        private Stack<string> stack;

        /// <summary>
        /// 父节点
        /// </summary>
        public Token Parent
        {
            get
            {
                // Returns a new empty Token instead of null, so chains like Parent.Parent.Name
                // never throw. The new token is not stored, so changes to it do not reach this one.
                if (parent == null)
                {
                    return new Token();
                }

                return parent;
            }
            set { parent = value; }
        }

        private Token parent;

        /// <summary>
        /// 子节点
        /// </summary>
        public Token Child
        {
            // As with Parent, a missing child reads as a new, unstored empty Token.
            get
            {
                if (child == null)
                {
                    return new Token();
                }

                return child;
            }
            set { child = value; }
        }

        private Token child;

        public Token()
        {
            // Non-null defaults, so Name.Length and the keyword tests never meet null.
            Name = string.Empty;
            Kind = string.Empty;
            Text = string.Empty;
            // Element, parent and child stay null here; only the link getters replace null with an
            // empty token.
            Stack = new Stack<string>();
        }

        /// <summary>
        /// 是否为数据域表达式
        /// </summary>
        public bool IsSimpleKeyword() { return simpleKeywords.Contains(Name); }
        /// <summary>
        /// Exact, case-sensitive match of Name against four entries. Like the other tables, it is
        /// built once, when the class is first used.
        /// </summary>
        private static string[] simpleKeywords = new string[] { Resources.StringTable.GetString36(), Resources.StringTable.GetString37(), Resources.StringTable.GetString38(), Resources.StringTable.GetString39() };

        /// <summary>
        /// 是否为运算符
        /// </summary>
        public bool IsTypeKeyword() { return typeKeywords.Contains(Name); }
        private static string[] typeKeywords = new string[]
        {
            Resources.StringTable.GetString40(),  Resources.StringTable.GetString41(),  Resources.StringTable.GetString42(),  Resources.StringTable.GetString43(),  Resources.StringTable.GetString44(),  Resources.StringTable.GetString45(),
            Resources.StringTable.GetString46(),  Resources.StringTable.GetString47(),  Resources.StringTable.GetString48(),  Resources.StringTable.GetString49(),  Resources.StringTable.GetString50(),  Resources.StringTable.GetString51(),
            Resources.StringTable.GetString52(), Resources.StringTable.GetString53(), Resources.StringTable.GetString54()
        };

        /// <summary>
        /// 是否为分割域
        /// </summary>
        public bool IsPrimitive() { return Name.Length == 1 ? primitiveChars.Contains(Name[0]) : primitiveWords.Contains(Name); }
        /// <summary>
        /// A one-character Name is looked up among the characters of this string; a longer or empty
        /// Name is looked up in the word table below.
        /// </summary>
        private static string primitiveChars = Resources.StringTable.GetString2();
        private static string[] primitiveWords = new string[]
        {
            Resources.StringTable.GetString55(), Resources.StringTable.GetString56(), Resources.StringTable.GetString57(), Resources.StringTable.GetString58(), Resources.StringTable.GetString59(),
            Resources.StringTable.GetString8(),  Resources.StringTable.GetString9(),  Resources.StringTable.GetString11(),  Resources.StringTable.GetString60(), Resources.StringTable.GetString61(), Resources.StringTable.GetString62(), Resources.StringTable.GetString63(),
            Resources.StringTable.GetString64(), Resources.StringTable.GetString65(), Resources.StringTable.GetString66(), Resources.StringTable.GetString67(), Resources.StringTable.GetString68(), Resources.StringTable.GetString69(), Resources.StringTable.GetString70(),
            Resources.StringTable.GetString10(),  Resources.StringTable.GetString71()
        };

        /// <summary>
        /// 是否为单数值
        /// </summary>
        public bool IsNumeric()
        {
            // Two special names count as numeric; otherwise only the first character is tested, so
            // 3x is numeric and x3 is not. Char.IsDigit also accepts non-ASCII decimal digits.
            if (Name.Length == 0) { return false; }
            if (Name == Resources.StringTable.GetString34() || Name == Resources.StringTable.GetString35()) { return true; }
            return Char.IsDigit(Name[0]);
        }

        /// <summary>
        /// 是否为对象
        /// </summary>
        public bool IsQualified()
        {
            // Needs both the parent and the grandparent to carry the same name. A missing link
            // compares the name of an empty Token instead of throwing.
            return Parent.Name == Resources.StringTable.GetString20() && Parent.Parent.Name == Resources.StringTable.GetString20();
        }
    }
}
