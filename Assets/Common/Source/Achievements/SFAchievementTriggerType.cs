namespace Assets.Common.Source.Achievements {
	/// <summary>
	/// The game event a mission counts.
	/// </summary>
	public enum SFAchievementTriggerType {
		VirtualItemUpdatedTrigger,
		LostTrigger,
		RecordTrigger,
		SurvivalItemAvoidTrigger,
		SurvivalItemBiteTrigger,
		SurvivalItemHitTrigger,
		VirtualItemEquipTrigger
	}
}
