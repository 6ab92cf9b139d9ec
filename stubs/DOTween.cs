// Stand-in for the DOTween tweening library: DialogBox imports its namespace and uses nothing of it.
namespace DG.Tweening { }
