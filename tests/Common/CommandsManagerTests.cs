using System.Collections.Generic;
using Framework.Common.Commands;
using Xunit;

namespace Tests.Common;

public class CommandsManagerTests
{
    readonly List<string> _log = new();
    readonly CommandsManager _manager = new();

    class Cmd : ICommand
    {
        readonly string _name; readonly List<string> _log;
        public Cmd(string name, List<string> log) { _name = name; _log = log; }
        public void Execute() => _log.Add("do " + _name);
        public void Undo() => _log.Add("undo " + _name);
    }

    class GroupCmd : Cmd, ICommandGroup
    {
        public GroupCmd(string name, int group, List<string> log) : base(name, log) => GroupId = group;
        public int GroupId { get; }
    }

    void Add(params string[] names) { foreach (var n in names) _manager.Add(new Cmd(n, _log)); }

    [Fact]
    public void UndoAndRedoWalkTheHistoryAndStopAtItsEnds()
    {
        Add("a", "b");

        _manager.Undo(); _manager.Undo();
        Assert.False(_manager.CanUndo());
        _manager.Undo();
        _manager.Execute(); _manager.Execute();
        Assert.False(_manager.CanExecute());
        _manager.Execute();

        Assert.Equal(new[] { "undo b", "undo a", "do a", "do b" }, _log);
    }

    [Fact]
    public void AddingAfterUndoDropsTheRedoTail()
    {
        Add("a", "b", "c");
        _manager.Undo(); _manager.Undo();

        Add("d");
        Assert.False(_manager.CanExecute());
        _manager.Undo(); _manager.Undo();
        Assert.False(_manager.CanUndo());

        Assert.Equal(new[] { "undo c", "undo b", "undo d", "undo a" }, _log);
    }

    [Fact]
    public void CommandsOfOneGroupAreUndoneAndRedoneTogether()
    {
        Add("a");
        foreach (var (name, group) in new[] { ("g1", 1), ("g2", 1), ("h", 2) }) _manager.Add(new GroupCmd(name, group, _log));

        for (int i = 0; i < 3; i++) { _manager.Undo(); _log.Add("|"); }
        for (int i = 0; i < 3; i++) { _manager.Execute(); _log.Add("|"); }

        Assert.Equal(new[] { "undo h", "|", "undo g2", "undo g1", "|", "undo a", "|",
            "do a", "|", "do g1", "do g2", "|", "do h", "|" }, _log);
    }
}
