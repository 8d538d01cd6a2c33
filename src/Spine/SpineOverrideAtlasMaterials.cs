/*
 * Gives chosen Spine attachments another material by pointing their renderer object at a new atlas
 * region whose page holds that material. Just before rendering, the component builds one override
 * per draw-order slot the first time and again whenever the slot count changes. Each attachment
 * that has a renderer object gets its name-matched override material or _originalMaterial. After
 * that, the stored regions are applied again only when _updateEachFrame is set. The renderer
 * object is read and written through type switches over region, mesh and skinned mesh attachments.
 */
using System.Linq;
using UnityEngine;

namespace Spine
{
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(SkeletonRenderer))]
	[ExecuteInEditMode]
	public class SpineOverrideAtlasMaterials : MonoBehaviour
	{
		[System.Serializable]
		public class AttachmentMaterialOverrides
		{
			public string AttachmentName;

			public Material OverrideMaterial;
		}

		public class AttachmentOverride
		{
			public int AttachmentIndex;

			public AtlasRegion OverrideAtlasRegion;
		}

		[SerializeField]
		private SkeletonRenderer _skeletonRenderer;

		[SerializeField]
		private bool _updateEachFrame;

		[SerializeField]
		private Material _originalMaterial;

		[SerializeField]
		private AttachmentMaterialOverrides[] _materialOverrides;

		/// <summary>
		/// Indexed by draw-order position. A null entry means that slot had no renderer object at
		/// build time and is left alone.
		/// </summary>
		private AttachmentOverride[] _attachmentOverrides;

		private void OnWillRenderObject()
		{
			if (!(_skeletonRenderer == null) && _skeletonRenderer.skeleton != null)
			{
				ExposedList<Slot> drawOrder = _skeletonRenderer.skeleton.drawOrder;
				// True means the overrides must be rebuilt: either none exist yet or the slot
				// count changed.
				bool rebuild = _attachmentOverrides == null || _attachmentOverrides.Length != drawOrder.Count;
				if (rebuild)
				{
					_attachmentOverrides = new AttachmentOverride[drawOrder.Count];
				}
				else if (!_updateEachFrame)
				{
					// Without _updateEachFrame, once built nothing is applied again until the slot
					// count changes.
					return;
				}
				for (int i = 0; i < drawOrder.Count; i++)
				{
					Slot slot = drawOrder.Items[i];
					Attachment attachment = slot.attachment;
					if (!rebuild)
					{
						if (_attachmentOverrides[i] == null)
						{
							continue;
						}
						// The stored region goes to whatever attachment the slot holds now,
						// matched by index, not by name.
						SetAttachmentRendererObject(attachment, _attachmentOverrides[i].OverrideAtlasRegion);
					}
					else
					{
						// Empty slots return null here because every type test fails, so they get
						// no override.
						object attachmentRendererObject = GetAttachmentRendererObject(attachment);
						if (attachmentRendererObject != null)
						{
							AttachmentMaterialOverrides attachmentMaterialOverrides = _materialOverrides.FirstOrDefault((AttachmentMaterialOverrides mo) => mo.AttachmentName == attachment.Name);
							// Attachments with no name match fall back to _originalMaterial, so
							// every attachment that has a renderer object is redirected.
							Material material = ((attachmentMaterialOverrides != null) ? attachmentMaterialOverrides.OverrideMaterial : _originalMaterial);
							AtlasRegion atlasRegion = new AtlasRegion();
							atlasRegion.page = new AtlasPage
							{
								rendererObject = material
							};
							_attachmentOverrides[i] = new AttachmentOverride();
							_attachmentOverrides[i].OverrideAtlasRegion = atlasRegion;
							SetAttachmentRendererObject(attachment, atlasRegion);
						}
					}
				}
			}
		}

		private void SetAttachmentRendererObject(Attachment attachment, object rendererObject)
		{
			switch (attachment)
			{
			case RegionAttachment regionAttachment:
				regionAttachment.RendererObject = rendererObject;
				break;
			case MeshAttachment meshAttachment:
				meshAttachment.RendererObject = rendererObject;
				break;
			default:
			{
				if (attachment is SkinnedMeshAttachment skinnedMeshAttachment)
				{
					skinnedMeshAttachment.RendererObject = rendererObject;
				}
				break;
			}
			}
		}

		private object GetAttachmentRendererObject(Attachment attachment)
		{
			object result = null;
			switch (attachment)
			{
			case RegionAttachment regionAttachment:
				result = regionAttachment.RendererObject;
				break;
			default:
			{
				// Mesh and skinned mesh attachments are read only when renderMeshes is on.
				// Otherwise they return null and get no override, although the setter has no such
				// check.
				if (!_skeletonRenderer.renderMeshes)
				{
					break;
				}
				if (attachment is MeshAttachment meshAttachment)
				{
					result = meshAttachment.RendererObject;
					break;
				}
				if (!(attachment is SkinnedMeshAttachment skinnedMeshAttachment))
				{
					break;
				}
				result = skinnedMeshAttachment.RendererObject;
				break;
			}
			}
			return result;
		}

		private void Reset()
		{
			// Unity calls this when the component is added or reset in the editor, filling in the
			// sibling SkeletonRenderer.
			_skeletonRenderer = GetComponent<SkeletonRenderer>();
		}
	}
}
