// Stand-in for Photon PUN (PhotonView): a view on a GameObject whose [PunRPC] methods the other players
// call by name. View ids are given in order of first use, so the same scene gets the same ids in every
// copy of the program.
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

	int id;

	public int viewID
	{
		get
		{
			if (id == 0) Claim();
			return id;
		}
	}

	void Claim()
	{
		id = 1;
		while (views.ContainsKey(id) && views[id] != null) id++;
		views[id] = this;
	}

	// The scene's objects held their view; here one is added when the object has none.
	public static PhotonView Get(Component component)
	{
		PhotonView view = component.GetComponent<PhotonView>();
		if (view == null) view = component.gameObject.AddComponent<PhotonView>();
		if (view.id == 0) view.Claim();
		return view;
	}

	internal static PhotonView Find(int viewId)
	{
		PhotonView view;
		return views.TryGetValue(viewId, out view) && view != null ? view : null;
	}

	// All: the others, then this player at once. Others: every other player in the room.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.SendRpc(viewID, methodName, 0, parameters);
		if (target == PhotonTargets.All) PhotonNetwork.ExecuteRpc(PhotonNetwork.LocalPlayer, viewID, methodName, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer.ID == PhotonNetwork.LocalPlayer.ID)
			PhotonNetwork.ExecuteRpc(targetPlayer, viewID, methodName, parameters);
		else
			PhotonNetwork.SendRpc(viewID, methodName, targetPlayer.ID, parameters);
	}

	void OnDestroy()
	{
		PhotonView view;
		if (id != 0 && views.TryGetValue(id, out view) && view == this) views.Remove(id);
	}
}
