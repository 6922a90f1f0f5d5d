using Xunit;
public class SmokeTests { [Fact] public void Builds() { TestWorld.Fresh(); TestWorld.RegisterTowers(); Assert.Equal(8, Global.Instance().grayTowerID.Length); } }
