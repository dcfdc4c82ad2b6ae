/*
 * Builds the processor plug-in and the example atlas once, through a class fixture shared by the
 * job tests, then checks the built xnb and what the example program prints. The importer tests
 * write a .tai file into a temporary directory and call the importer found by name in the
 * processors' assembly. The processor test runs the processor on hand-made rows with a context
 * that only names references.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Content.Pipeline;
using MonoGame.Framework.Content.Pipeline.Builder;
using Processors;
using Xunit;

// Runs the README's build job once: builds the plug-in in place (where Content.mgcb references it),
// then the example atlas with mgcb, into Content/ beside the example program copied here.
public class ExampleBuild
{
    public static readonly string Here = AppContext.BaseDirectory;
    public readonly string Xnb = Path.Combine(Here, "Content", "atlas.xnb");

    public ExampleBuild() {
        // Deleting the old xnb first keeps a failed build from leaving a stale file for the tests
        // to read.
        if (File.Exists(Xnb)) File.Delete(Xnb);
        // SourceDir is this source file's own directory, taken at compile time, so the plug-in's
        // path follows the source tree rather than the output directory.
        string processors = Path.GetFullPath(Path.Combine(SourceDir(), "../../002_Processors"));
        Run(processors, "dotnet", "build", "TTProcessors.csproj");
        Run(Path.Combine(processors, "example/Content"), "dotnet", "mgcb", "/@:Content.mgcb",
            "/outputDir:" + Here + "Content", "/intermediateDir:" + Directory.CreateTempSubdirectory("ttp").FullName);
    }

    static string SourceDir([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

    public static string Run(string dir, string file, params string[] args) {
        var start = new ProcessStartInfo(file, args) { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
        start.Environment["ALSOFT_DRIVERS"] = "null"; // there is no sound device
        using var p = Process.Start(start);
        // Reading standard error asynchronously while standard output is read keeps either full
        // pipe from stalling the child process.
        var err = p.StandardError.ReadToEndAsync();
        string output = p.StandardOutput.ReadToEnd() + err.Result;
        p.WaitForExit();
        Assert.True(p.ExitCode == 0, $"{file} {string.Join(' ', args)} exited {p.ExitCode}:\n{output}");
        return output;
    }
}

public class JobTests : IClassFixture<ExampleBuild>
{
    readonly ExampleBuild build;
    public JobTests(ExampleBuild build) { this.build = build; }

    [Fact]
    public void MgcbBuildsTheAtlasIntoAnXnbNamingBothReaders() {
        // The xnb is binary, but the readers' type names are stored in it as text, so a text
        // search finds them.
        string xnb = File.ReadAllText(build.Xnb);
        Assert.Contains("Processors.TextureAtlasReader, TTProcessors, Version=1.0.0.0", xnb);
        Assert.Contains("Processors.TextureCoordinateReader, TTProcessors, Version=1.0.0.0", xnb);
    }

    [Fact]
    public void TheExampleLoadsTheAtlasAndPrintsEachSubTexture() {
        // The example is a DesktopGL window: without a display, run it under Xvfb.
        string output = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"))
            ? ExampleBuild.Run(ExampleBuild.Here, "xvfb-run", "-a", "dotnet", "AtlasExample.dll")
            : ExampleBuild.Run(ExampleBuild.Here, "dotnet", "AtlasExample.dll");
        // Each expected coordinate is offset plus size: grass (0 + 0.5, 0 + 0.5) gives 0.5, road
        // (0.5 + 0.25, 0.25 + 0.5) gives 0.75.
        Assert.Contains("grass.png: texture 8x8, offset (0, 0), size (0.5, 0.5), GetCoordinate(1, 1) = {X:0.5 Y:0.5}", output);
        Assert.Contains("road.png: texture 8x8, offset (0.5, 0.25), size (0.25, 0.5), GetCoordinate(1, 1) = {X:0.75 Y:0.75}", output);
    }
}

public class ImporterTests
{
    static readonly string Dir = Directory.CreateTempSubdirectory("tai").FullName;

    static List<string[]> Import(string text) {
        string file = Path.Combine(Dir, "test.tai");
        File.WriteAllText(file, text);
        var type = typeof(TextureAtlas).Assembly.GetType("Processors.TextureAtlasImporter");
        // The importer gets a null context.
        return ((ContentImporter<List<string[]>>)Activator.CreateInstance(type)).Import(file, null);
    }

    [Fact]
    public void SkipsCommentBlankAndSpaceLedLines() {
        // The comment, the blank line and the line led by a space are dropped, leaving only
        // "kept".
        var rows = Import("# comment\n\n spaced\t\ta.png, 0\nkept\t\ta.png, 0\n");
        Assert.Equal("kept", Assert.Single(rows)[0]);
    }

    [Fact]
    public void PutsTheFilesDirectoryBeforeTheImageName() {
        var row = Assert.Single(Import("grass\t\tatlas.png, 0, 2D, 0.5, 0.25, 0, 0.25, 0.5\n"));
        // The name is split off at the double tab and the rest at each comma, with the image name
        // prefixed by the file's directory.
        Assert.Equal(new[] { "grass", Dir + "/atlas.png", "0", "2D", "0.5", "0.25", "0", "0.25", "0.5" }, row);
    }

    [Fact]
    public void FailsOnALineWithoutADoubleTab() {
        // With a single tab, splitting the line yields one part, so reading the second throws.
        Assert.Throws<IndexOutOfRangeException>(() => Import("grass\tatlas.png, 0, 2D, 0, 0, 0, 1, 1\n"));
    }
}

public class ProcessorTests
{
    // Builds each atlas into a reference named after its file.
    class Context : PipelineProcessorContext
    {
        public Context() : base(new PipelineManager(".", ".", "."), new PipelineBuildEvent()) { }
        /// <summary>
        /// No asset is built; each reference is named after its source file, so equal names mean
        /// the same image.
        /// </summary>
        public override ExternalReference<TOutput> BuildAsset<TInput, TOutput>(ExternalReference<TInput> source,
            string processor, OpaqueDataDictionary parameters, string importer, string asset)
            => new ExternalReference<TOutput>(source.Filename + ".xnb");
    }

    [Fact]
    public void ARepeatedAtlasKeepsItsOwnImage() {
        string[] Row(string name, string atlas) => new[] { name, atlas, "0", "2D", "0", "0", "0", "1", "1" };
        var rows = new List<string[]> { Row("a1", "a.png"), Row("b1", "b.png"), Row("a2", "a.png") };
        var type = typeof(TextureAtlas).Assembly.GetType("Processors.TextureAtlasProcessor");
        var atlas = ((ContentProcessor<List<string[]>, TextureAtlasContent>)Activator.CreateInstance(type)).Process(rows, new Context());
        // a1 and a2 share a.png with b.png built between them, so their references must still
        // match.
        Assert.Equal(atlas.containers["a1"].Filename, atlas.containers["a2"].Filename);
    }
}
