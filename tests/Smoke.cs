using Xunit;
public class Smoke { [Fact] public void Starts() { Scenes.start(); } }
