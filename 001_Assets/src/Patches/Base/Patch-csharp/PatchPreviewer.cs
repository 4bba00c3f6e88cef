/*
 * Unity component holding preview textures and a list of hash strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatchPreviewer : MonoBehaviour
{
	public List<Texture2D> _previews = new List<Texture2D>();
	public List<string> _hashes = new List<string>();
}
