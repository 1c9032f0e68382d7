// Stand-in for DOTween, which no registry serves: LevelControl imports the namespace and calls nothing.
namespace DG.Tweening {
}
