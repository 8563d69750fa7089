var gear.
gear = (1 + 2)
if (gear.get >= 3)
    Vehicle.SetGear(gear.get)
endif
Message.Show("gear set")
