using UnityEngine;
using System;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class PveStageAsset : ScriptableObject {
	public int[] myDeckIds;

	//아군/적군 Description를 한개의 덱으로 받도록 변경
	public AiDeckInfo[] allyDecks;
	public AiDeckInfo[] enemyDecks;

#if UNITY_EDITOR
	[CustomEditor(typeof(PveStageAsset))]
	public class PveStageAssetEditor : Editor {
		SerializedProperty myDeckIds;

		SerializedArray allyDescriptions;
		SerializedArray enemyDescriptions;

		private void OnEnable() {
			myDeckIds = serializedObject.FindProperty("myDeckIds");

			allyDescriptions = new SerializedArray(serializedObject.FindProperty("allyDecks"));
			enemyDescriptions = new SerializedArray(serializedObject.FindProperty("enemyDecks"));
		}

		public override void OnInspectorGUI() {
			if (GUILayout.Button("AI MyDeckInfo")) {
				StagePopup stagePopup = FindObjectOfType<StagePopup>();
				if (stagePopup == null) {
					Debug.LogError("Not Exist StagePopup!");
					return;
				}

				for (int i = 0; i < myDeckIds.arraySize; ++i) {
					myDeckIds.GetArrayElementAtIndex(i).intValue = stagePopup.SetCurrentTeamIndex(i + 1);
				}

				serializedObject.ApplyModifiedProperties();
			}

			if (GUILayout.Button("Pve Field TestCopy")) {
				StagePopup stagePopup = FindObjectOfType<StagePopup>();
				if (stagePopup == null) {
					Debug.LogError("Not Exist StagePopup!");
					return;
				}

				PveField pveField = stagePopup.GetComponent<PveField>();
				if (pveField == null) {
					Debug.LogError("Not Exist PveField!");
					return;
				}

				int currentSceneIndex = GameHelper.Scene.GetCurrentScene();
				if (pveField.m_nSceneID != currentSceneIndex) {
					Debug.LogWarning("Scene Field ID is Different!");
				}

				//메모 : 에셋을 통한 데이터 저장은 serializedObject.ApplyModifiedProperties()을 호출해 줘야 에셋에 저장됨
				Debug.Log("Pve Field TestCopy");
				if (allyDescriptions.elementCount != pveField.m_stMapInfo.allyDecks.Length) {
					allyDescriptions.elementCount = pveField.m_stMapInfo.allyDecks.Length;
				}
				if (enemyDescriptions.elementCount != pveField.m_stMapInfo.enemyDecks.Length) {
					enemyDescriptions.elementCount = pveField.m_stMapInfo.enemyDecks.Length;
				}

				for (int i = 0; i < pveField.m_stMapInfo.allyDecks.Length; ++i) {
					allyDescriptions.arraySerializedObject.targetObject.GetSerializedObject().FindProperty("source.Array.data[" + i + "]").stringValue = pveField.m_stMapInfo.allyDecks[i].GetJson().ToJsonString();
				}

				for (int i = 0; i < pveField.m_stMapInfo.enemyDecks.Length; ++i) {
					enemyDescriptions.arraySerializedObject.targetObject.GetSerializedObject().FindProperty("source.Array.data[" + i + "]").stringValue = pveField.m_stMapInfo.enemyDecks[i].GetJson().ToJsonString();
				}

				serializedObject.ApplyModifiedProperties();
			}
		}
	}
#endif
}
