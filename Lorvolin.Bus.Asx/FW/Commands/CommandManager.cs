/*
 * Loads command definitions once from Commands.xml in the application base directory into a
 * singleton. Each command name maps to its category and its required parameter names.
 * GetCategoryName answers category lookups. QueryCommand checks a supplied parameter dictionary
 * and returns Nothing for an unknown command, Failed when a required name is missing and Ok
 * otherwise. If the file is missing, the table stays empty and every query yields Nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Lorvolin.Bus.Asx.FW.Commands
{
    /// <summary>
    /// コマンド実行に必要な引数を格納するコレクションです。
    /// </summary>
    public class QueryCommandParameter : Dictionary<string, object>
    {
    }

    /// <summary>
    /// コマンド問い合わせの結果を表します。
    /// </summary>
    public enum CommandStatus { Ok, Failed, Nothing }

    /// <summary>
    /// 問い合わせたコマンドの情報です。
    /// </summary>
    public class CommandInfo
    {
        public string CommandName { get; set; }
        public CommandStatus CommandStatus { get; set; }
        public QueryCommandParameter Parameters { get; set; }
    }

    /// <summary>
    /// Commands.xml に定義されたコマンドのカテゴリと引数を管理します。
    /// </summary>
    public class CommandManager
    {
        /// <summary>
        /// Built during type initialization, so an XML load error surfaces as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        private static readonly CommandManager _instance = new CommandManager();

        /// <summary>コマンド名 → (カテゴリ名, 引数名の一覧)</summary>
        private readonly Dictionary<string, KeyValuePair<string, string[]>> _commands = new Dictionary<string, KeyValuePair<string, string[]>>();

        private CommandManager()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Commands.xml");
            if (!File.Exists(path))
            {
                return;
            }
            foreach (XElement command in XDocument.Load(path).Root.Elements("command"))
            {
                string[] parameters = command.Elements("parameter").Select(p => (string)p.Attribute("name")).ToArray();
                // Indexer assignment means a repeated command name keeps its last definition. A
                // command element with no name attribute yields a null key, which Dictionary
                // rejects with an exception.
                _commands[(string)command.Attribute("name")] = new KeyValuePair<string, string[]>((string)command.Attribute("category"), parameters);
            }
        }

        /// <summary>シングルトンオブジェクトを取得します。</summary>
        public static CommandManager Instance
        {
            get { return _instance; }
        }

        /// <summary>コマンドが属するカテゴリ名を返します。未定義のコマンドは null です。</summary>
        public string GetCategoryName(string commandName)
        {
            KeyValuePair<string, string[]> command;
            return commandName != null && _commands.TryGetValue(commandName, out command) ? command.Key : null;
        }

        /// <summary>コマンドと引数を照合します。</summary>
        public CommandInfo QueryCommand(string commandName, QueryCommandParameter p)
        {
            CommandInfo info = new CommandInfo { CommandName = commandName, Parameters = p, CommandStatus = CommandStatus.Nothing };
            KeyValuePair<string, string[]> command;
            if (commandName != null && _commands.TryGetValue(commandName, out command))
            {
                // All returns true for a command with no parameters, so it is Ok even when p is
                // null. When parameters are required, a null p gives Failed. Extra keys in p are
                // ignored.
                bool complete = command.Value.All(name => p != null && p.ContainsKey(name));
                info.CommandStatus = complete ? CommandStatus.Ok : CommandStatus.Failed;
            }
            return info;
        }
    }
}
