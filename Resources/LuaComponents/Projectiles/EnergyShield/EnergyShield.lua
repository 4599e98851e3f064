-- Shield utility's bubble: stops the enemy bullets that hit it (its owner's and teammates' pass).
EnergyShield.ProjectileType = "Shield"
EnergyShield.Lifetime = 4
EnergyShield.StopsFriendlyProjectiles = false

EnergyShield:bindConstructor(function(shield)
    local self = { this = shield }
    -- A trigger, so that the bubble does not push its owner off the planets.
    shield:createSphereCollider(2.5).isTrigger = true
    function self.OnLocalDestroy()
        TransformHelper.SetEnabledOfAllSubRenderers(shield.transform, false)
    end
    return self
end)
