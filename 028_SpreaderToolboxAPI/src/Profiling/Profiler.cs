/*
 * Times nested, named sections with stopwatches and renders them as a tree of elapsed
 * milliseconds. One process-wide instance is reached through Current and replaced by Configure.
 * Step opens a section under a given parent or the current one and makes it current. Disposing a
 * section stops its clock and, if it is still current, moves current back to its parent. lck
 * guards the current-section pointer, and each section locks its own child list, so Render can
 * walk the tree while steps are added.
 */
using System.Diagnostics;
using System.Text;
using Selviria.IoM.AppFramework.Core;

namespace SpreaderToolbox.API.Profiling;

public sealed class Profiler : SafeDisposable
{
    private static Profiler? current;

    private readonly object lck = new();

    private readonly ProfilerSection root;
    private ProfilerSection currentSection;

    private Profiler(string name = "total")
    {
        lock (lck)
        {
            this.root = this.currentSection = new ProfilerSection(this, null, name);
        }
    }

    public static void Configure(string name)
    {
        current?.Dispose();
        current = new Profiler(name);
    }

    public static Profiler Current
    {
        get
        {
            // Lazily creates a profiler named "total" when Configure has not supplied one.
            return current ?? (current = new Profiler("total"));
        }
    }

    public ISection Root => this.root;

    public ISection Step(string name, ISection? parent = null)
    {
        ProfilerSection section;
        lock (this.lck)
        {
            // A null parent, or a parent that is not a ProfilerSection, falls back to the current
            // section. For example, Step("a") then a.Step("b") nests b under a and leaves b
            // current.
            section = new ProfilerSection(this, parent as ProfilerSection ?? this.currentSection, name);
            this.currentSection = section;
        }
        return section;
    }

    public string Render()
    {
        StringBuilder sb = new StringBuilder();
        this.root.Render(sb);
        return sb.ToString();
    }

    public override string ToString()
    {
        return this.Render();
    }

    private void InformStopped(ProfilerSection section)
    {
        lock (this.lck)
        {
            if (section == this.currentSection)
            {
                // Stopping a section that is not current leaves the pointer alone, so disposing a
                // parent before its child keeps the child current. The root's null parent maps
                // back to the root.
                this.currentSection = section.Parent ?? this.root;
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        this.root.Dispose();
        if (this.currentSection != this.root)
        {
            this.currentSection.Dispose();
        }
        if (this == current)
        {
            current = null;
        }
    }

    private sealed class ProfilerSection : SafeDisposable, ISection
    {
        private readonly List<ProfilerSection> children = new();
        private readonly Profiler profiler;
        private readonly string name;
        private readonly Stopwatch stopwatch;

        public ProfilerSection(Profiler profiler, ProfilerSection? parent, string name)
        {
            this.profiler = profiler;
            this.Parent = parent;
            this.name = name;
            this.stopwatch = Stopwatch.StartNew();
            parent?.Add(this);
        }

        public ProfilerSection? Parent { get; }

        public TimeSpan Elapsed => this.stopwatch.Elapsed;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            this.Render(sb);
            return sb.ToString();
        }

        public ISection Step(string stepName)
        {
            return this.profiler.Step(stepName, this);
        }

        public void Render(StringBuilder sb, int indent = 0)
        {
            if (indent > 0)
            {
                // Each depth level adds two '>' characters, so depth 1 gives ">> load 5ms" and
                // depth 2 gives ">>>> parse 2ms".
                sb.Append('>', indent * 2);
                sb.Append(' ');
            }
            sb.Append(this.name);
            sb.Append(' ');
            sb.Append(this.stopwatch.ElapsedMilliseconds);
            sb.AppendLine("ms");
            lock (this.children)
            {
                indent++;
                foreach (ProfilerSection child in this.children)
                {
                    child.Render(sb, indent);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            this.stopwatch.Stop();
            // Lets the profiler move its current pointer back up the tree.
            this.profiler.InformStopped(this);
        }

        private void Add(ProfilerSection child)
        {
            lock (this.children)
            {
                this.children.Add(child);
            }
        }
    }

    public interface ISection : IDisposable
    {
        TimeSpan Elapsed { get; }

        ISection Step(string stepName);
    }
}
